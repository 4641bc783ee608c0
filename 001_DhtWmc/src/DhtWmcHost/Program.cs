// Does Media Center's part for the DhtWmc add-in, and no more: loads the add-in, launches it with a
// stand-in AddInHost, creates the models that the opened page names (its Locals from
// assembly://DhtWmc/DhtWmc.Code), and passes the typed commands to them, printing what the page
// would show after each. Calls queued from other threads (endpoint and volume changes) run before
// each print.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DhtWmc.Code;
using Microsoft.MediaCenter.Hosting;
using Microsoft.MediaCenter.UI;

static class Program
{
    /// <summary>
    /// Each word here is a case in Run. The text is printed at start, after any unknown command,
    /// and after a failing command.
    /// </summary>
    const string Help = "Commands: endpoint N | tech N | slider Dimension|CenterWidth|NaturalBassBoost|Volume next|prev"
        + " | play | info | topic N | back | exit";

    static void Main()
    {
        AddInHost host = new AddInHost();
        // The add-in type is looked up by name in the DhtWmc assembly. It is initialized with two
        // empty dictionaries before Launch receives the host.
        object addIn = Activator.CreateInstance(Assembly.Load("DhtWmc").GetType("DhtWmc.Class1"));
        ((IAddInModule)addIn).Initialize(new Dictionary<string, object>(), new Dictionary<string, object>());
        ((IAddInEntryPoint)addIn).Launch(host);
        Console.WriteLine(Help);

        // page holds the last page name, so models are rebuilt only when it changes. dialogs
        // counts the dialogs already printed.
        string page = null;
        Dictionary<string, object> locals = null;
        int dialogs = 0;
        while (host.MediaCenterEnvironment.PagesNavigatedTo.Count == 0)
        {
            try
            {
                // Runs before the page check, so a page change made by a queued call is seen in
                // this same pass.
                Application.RunDeferredCalls();
                // The same page in consecutive passes keeps its models and their state.
                if (page != host.PageSession.CurrentPage)
                {
                    page = host.PageSession.CurrentPage;
                    // If parsing throws, page is already updated, and locals keeps its earlier
                    // value, which is null on the first page.
                    locals = CreateLocals(host.PageSession.CurrentMarkup);
                }
                Print(locals);
            }
            catch (Exception e)
            {
                // GetBaseException strips wrappers such as the one reflection adds, so the
                // innermost message is shown.
                Console.WriteLine("The page failed: " + e.GetBaseException().Message);
            }
            // Dialogs only grows, so skipping the printed count shows only new ones.
            foreach (string text in host.MediaCenterEnvironment.Dialogs.Skip(dialogs))
                Console.WriteLine("[Dialog] " + text);
            dialogs = host.MediaCenterEnvironment.Dialogs.Count;
            // With no models there is nothing to send commands to, so Main returns without the
            // closing line.
            if (locals == null)
                return;

            Console.Write("> ");
            string line = Console.ReadLine();
            // ReadLine gives null at the end of input, which ends the program.
            if (line == null)
                return;
            try
            {
                // Repeated spaces are dropped. A blank line gives an empty array, which Run treats
                // as null and ignores.
                Run(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), locals, host);
            }
            catch (Exception e)
            {
                // A missing argument, a bad number or a command for a model the page lacks throws;
                // the error prints with the help text.
                Console.WriteLine(e.GetBaseException().Message + Environment.NewLine + Help);
            }
        }
        Console.WriteLine("Back at Media Center's start page.");
    }

    /// <summary>
    /// Creates each model of the page's Locals and sets its attributes in order: "[Name]" names an
    /// earlier local, anything else is a value of the property's type.
    /// </summary>
    static Dictionary<string, object> CreateLocals(string markup)
    {
        // Only elements in this namespace are models; all other markup is ignored.
        XNamespace models = "assembly://DhtWmc/DhtWmc.Code";
        Dictionary<string, object> locals = new Dictionary<string, object>();
        foreach (XElement e in XDocument.Parse(markup).Descendants().Where(d => d.Name.Namespace == models))
        {
            // The element's local name picks the class from the assembly that holds DeviceState.
            // An unknown name gives null, which CreateInstance rejects.
            Type type = typeof(DeviceState).Assembly.GetType("DhtWmc.Code." + e.Name.LocalName);
            object model = Activator.CreateInstance(type);
            // Name is the dictionary key, not a property, so it is skipped.
            foreach (XAttribute a in e.Attributes().Where(a => a.Name != "Name"))
            {
                PropertyInfo p = type.GetProperty(a.Name.LocalName);
                // "[Model]" gives locals["Model"], so the local it names must come earlier in the
                // document. Enum types go through Enum.Parse because Convert.ChangeType does not
                // produce enums.
                object value = a.Value.StartsWith("[") ? locals[a.Value.Trim('[', ']')]
                    : p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, a.Value)
                    : Convert.ChangeType(a.Value, p.PropertyType);
                p.SetValue(model, value, null);
            }
            // A repeated Name replaces the earlier model. A model element with no Name casts to a
            // null key, which the dictionary rejects.
            locals[(string)e.Attribute("Name")] = model;
        }
        return locals;
    }

    static void Run(string[] c, Dictionary<string, object> locals, AddInHost host)
    {
        // Each page supplies either "Model" or "Page", so one of these is null. A command meant
        // for the other page throws, and Main catches it.
        DeviceStateWmc model = locals.ContainsKey("Model") ? (DeviceStateWmc)locals["Model"] : null;
        InfoPageCode info = locals.ContainsKey("Page") ? (InfoPageCode)locals["Page"] : null;
        switch (c.FirstOrDefault())
        {
            case null: break;
            case "endpoint": model.SelectedIndex = int.Parse(c[1]); break;
            case "tech":
                // N counts from 0, the same numbers Print shows beside each technology.
                FentetiaTech tech = (FentetiaTech)model.Technologies[int.Parse(c[1])];
                tech.Enabled = !tech.Enabled;
                break;
            case "slider":
                // c[1] must equal a local's Name, such as "Dimension".
                SliderCode slider = (SliderCode)locals[c[1]];
                // Any word other than "next" moves the slider back.
                if (c[2] == "next") slider.NextValue(); else slider.PreviousValue();
                break;
            case "play": Console.WriteLine(model.PlaySound() ? "Playing the test sound." : "The test sound failed."); break;
            case "info": model.NavigateToInfoPage(); break;
            case "exit": model.Exit(); break;
            // "topic 3" sets InfoIndex3 to true. A number with no such property makes GetProperty
            // return null, so this throws.
            case "topic": typeof(InfoPageCode).GetProperty("InfoIndex" + c[1]).SetValue(info, true, null); break;
            case "back": host.PageSession.GoBack(); break;
            default: Console.WriteLine(Help); break;
        }
    }

    static void Print(Dictionary<string, object> locals)
    {
        // Without "Model" the page is taken to be the information page and must have "Page".
        if (locals.ContainsKey("Model"))
        {
            DeviceStateWmc model = (DeviceStateWmc)locals["Model"];
            Console.WriteLine("Logo: " + model.LogoImage.Source);
            int i = 0;
            // i counts from 0, matching the N of "endpoint N"; * marks the selected one.
            foreach (FentetiaDevice device in model.Endpoints)
                Console.WriteLine("{0} endpoint {1}: {2}", device.IsSelected ? "*" : " ", i++, device.Title);
            i = 0;
            foreach (FentetiaTech tech in model.Technologies)
                Console.WriteLine("  tech {0}: {1}: {2}", i++, tech.Title, tech.EnabledText);
            // Sliders print in the dictionary's enumeration order.
            foreach (SliderCode slider in locals.Values.OfType<SliderCode>())
            {
                // Each slider appears only when its Show flag is set; Volume, or any other
                // PropEnum, always appears.
                bool shown = slider.PropEnum == EnumSliderCodeProperty.Dimension ? model.ShowDimension
                    : slider.PropEnum == EnumSliderCodeProperty.CenterWidth ? model.ShowCenterWidth
                    : slider.PropEnum == EnumSliderCodeProperty.NaturalBassBoost ? model.ShowNaturalBass : true;
                if (shown)
                    Console.WriteLine("  {0}: {1}{2}", slider.Label, slider.SliderPosText, slider.Enabled ? "" : " (off)");
            }
            Console.WriteLine("Picture: " + model.TechImageString);
            Console.WriteLine("[{0}] [{1}] [{2}]", model.LabelPlayTest, model.LabelInformation, model.LabelExit);
        }
        else
        {
            InfoPageCode info = (InfoPageCode)locals["Page"];
            // Topics 0 to 6 are read through the InfoTextVisibleN and InfoLabelN properties.
            for (int n = 0; n <= 6; ++n)
                if ((bool)typeof(InfoPageCode).GetProperty("InfoTextVisible" + n).GetValue(info, null))
                    Console.WriteLine("  topic {0}: {1}", n, typeof(InfoPageCode).GetProperty("InfoLabel" + n).GetValue(info, null));
            Console.WriteLine("This PC: " + string.Join(", ", info.TOC.Cast<MelmeNex.IInfoItem>().Select(t => t.InfoIndexString)));
            // \par becomes a newline, then the font table, control words with their digits and one
            // trailing space, and braces are removed. "{\rtf1 Hi\par There}" prints as "Hi" and
            // "There" on two lines.
            Console.WriteLine(Regex.Replace(info.InfoText.Replace(@"\par", "\n"), @"\{\\fonttbl.*?\}\}|\\[a-z]+\d* ?|[{}]", "").Trim());
            Console.WriteLine("[{0}]", info.LabelBackButton);
        }
    }
}
