/* Stand-in for WinMM.dll's PlaySound. This machine has no Windows sound system: the call checks
   its request as Windows does and returns what Windows returns, but nothing is heard. Windows paths
   (backslashes, a drive letter) are read as paths of this machine. */
#include <stdio.h>
#include <string.h>

#define SND_FILENAME 0x00020000

int PlaySound(const char *name, int module, int flags)
{
    char path[4096], header[12];
    FILE *f;
    size_t i, n;

    (void)module;
    if (name == NULL)
        return 1; /* stops the sound that plays: there is none */
    if (!(flags & SND_FILENAME))
        return 0; /* this machine has no sound aliases or resources */
    if (strlen(name) >= sizeof path)
        return 0;
    strcpy(path, name[0] && name[1] == ':' ? name + 2 : name);
    for (i = 0; path[i]; i++)
        if (path[i] == '\\')
            path[i] = '/';
    f = fopen(path, "rb");
    if (f == NULL)
        return 0;
    n = fread(header, 1, sizeof header, f);
    fclose(f);
    return n == sizeof header && memcmp(header, "RIFF", 4) == 0 && memcmp(header + 8, "WAVE", 4) == 0;
}
