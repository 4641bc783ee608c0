/*
 * Checks that resource strings read the same through SH and through LocalizedStringSource,
 * including lookup by name, an unknown name and a culture name.
 */
using System.Linq;
using DhtWmcRes;
using Xunit;

public class DhtWmcResTests
{
    [Fact]
    public void StringsReadThroughShAndLocalizedStringSource()
    {
        Assert.Equal("7.1 Speakers", SH.Title_Speakers_7_1);
        Assert.Contains("driver", SH.MsgAudioDriverError);

        LocalizedStringSource source = new LocalizedStringSource(ResGet.ResObType);
        // 45 is the number of string resources the source is expected to expose.
        Assert.Equal(45, source.StringResourceNames.Length);
        Assert.Equal(SH.Title_HeadPhones, source.GetString("TitleHP"));
        // An unknown name throws instead of returning null or an empty string.
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => source.GetString("NoSuchName"));

        string[] german = source.GetLocalizedStringResourceValues("de-DE");
        // Asking for de-DE returns the same values as the default strings.
        Assert.Equal(source.StringResourceValues, german);
        Assert.True(source.StringResourceNames.All(n => !string.IsNullOrEmpty(source.GetString(n))));
    }
}
