// Stand-in for Microsoft.MediaCenter, the assembly of the Media Center host program that loads the
// DhtWmc add-in. There is no Media Center here: this holds only what the add-in calls, each doing
// the plain real thing, and renders nothing.
// - A page session turns resx://ASSEMBLY/BASENAME/NAME into the resource NAME of that assembly's
//   BASENAME resources and fails when there is none. It keeps the page it shows and the pages gone
//   to before; the AddInHost shows the session that last loaded a page (PageSession), and GoBack is
//   the host's back button.
// - MediaCenterEnvironment records each Dialog and NavigateToPage it is asked for.
// - The application thread is the thread that made the AddInHost. Application.DeferredInvoke runs
//   the call at once on it; from any other thread it queues the call until the host calls
//   Application.RunDeferredCalls on the application thread.
// - ModelItem raises PropertyChanged on the calling thread; the data sets are plain lists.

namespace Microsoft.MediaCenter.Hosting
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Resources;
    using System.Text;

    public interface IAddInModule
    {
        void Initialize(Dictionary<string, object> appInfo, Dictionary<string, object> entryPointInfo);
        void Uninitialize();
    }

    public interface IAddInEntryPoint
    {
        void Launch(AddInHost host);
    }

    public class AddInHost
    {
        public AddInHost()
        {
            MediaCenterEnvironment = new MediaCenterEnvironment();
            Current = this;
            Microsoft.MediaCenter.UI.Application.ApplicationThread = System.Threading.Thread.CurrentThread;
        }

        /// <summary>
        /// The host last made.
        /// </summary>
        public static AddInHost Current { get; private set; }

        public MediaCenterEnvironment MediaCenterEnvironment { get; private set; }

        /// <summary>
        /// The session whose page the host shows.
        /// </summary>
        public HistoryOrientedPageSession PageSession { get; internal set; }
    }

    public class HistoryOrientedPageSession
    {
        private readonly Stack<string> history = new Stack<string>();

        public string CurrentPage { get; private set; }

        /// <summary>
        /// The markup of the current page.
        /// </summary>
        public string CurrentMarkup { get; private set; }

        public int HistoryCount
        {
            get { return history.Count; }
        }

        /// <summary>
        /// Opens the page and puts the page it leaves on the history.
        /// </summary>
        public void GoToPage(string source)
        {
            string leaving = CurrentPage;
            LoadPage(source, null, null);
            if (leaving != null)
                history.Push(leaving);
        }

        /// <summary>
        /// The host's back button: reopens the last page of the history.
        /// </summary>
        public void GoBack()
        {
            if (history.Count > 0)
                LoadPage(history.Pop(), null, null);
        }

        protected void LoadPage(string source, IDictionary<string, object> sourceData, IDictionary<string, object> uiProperties)
        {
            const string scheme = "resx://";
            string[] parts = source.StartsWith(scheme) ? source.Substring(scheme.Length).Split('/') : new string[0];
            if (parts.Length != 3)
                throw new ArgumentException("Not a resx://ASSEMBLY/BASENAME/NAME page: " + source);
            byte[] markup = new ResourceManager(parts[1], Assembly.Load(parts[0])).GetObject(parts[2]) as byte[];
            if (markup == null)
                throw new ArgumentException("No page resource " + source);
            CurrentPage = source;
            CurrentMarkup = Encoding.UTF8.GetString(markup);
            if (AddInHost.Current != null)
                AddInHost.Current.PageSession = this;
        }
    }
}

namespace Microsoft.MediaCenter
{
    using System.Collections.Generic;

    public enum PageId
    {
        Start
    }

    public enum DialogButtons
    {
        Ok = 1
    }

    public class MediaCenterEnvironment
    {
        public readonly List<string> Dialogs = new List<string>();
        public readonly List<PageId> PagesNavigatedTo = new List<PageId>();

        public void NavigateToPage(PageId page, object param)
        {
            PagesNavigatedTo.Add(page);
        }

        /// <summary>
        /// Records the text; no one answers.
        /// </summary>
        public void Dialog(string text, string caption, DialogButtons buttons, int timeout, bool isModal)
        {
            Dialogs.Add(text);
        }
    }
}

namespace Microsoft.MediaCenter.Extensibility
{
    /// <summary>
    /// The add-in names this namespace in using directives and calls nothing in it; a namespace
    /// exists only with a type in it.
    /// </summary>
    internal static class NamespaceOfTheAddInsUsings
    {
    }
}

namespace Microsoft.MediaCenter.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;

    public delegate void PropertyChangedEventHandler(IPropertyObject sender, string property);

    public interface IPropertyObject
    {
        event PropertyChangedEventHandler PropertyChanged;
    }

    public class ModelItem : IPropertyObject
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, property);
        }
    }

    public class Image
    {
        public Image(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }

        public Inset NineGrid { get; set; }
    }

    public struct Inset
    {
        public Inset(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
    }

    public struct Vector3
    {
        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; private set; }
        public float Y { get; private set; }
        public float Z { get; private set; }
    }

    public class ListDataSet : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        public int Count
        {
            get { return items.Count; }
        }

        public object this[int index]
        {
            get { return items[index]; }
        }

        public void Add(object item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ArrayListDataSet : ListDataSet
    {
        public ArrayListDataSet()
        {
        }

        /// <summary>
        /// The owner is the model that holds the list; a plain list needs nothing of it.
        /// </summary>
        public ArrayListDataSet(ModelItem owner)
        {
        }
    }

    public delegate void DeferredHandler(object args);

    public static class Application
    {
        private static readonly Queue<DeferredHandler> deferred = new Queue<DeferredHandler>();

        internal static Thread ApplicationThread { get; set; }

        public static bool IsApplicationThread
        {
            get { return Thread.CurrentThread == ApplicationThread; }
        }

        public static void DeferredInvoke(DeferredHandler method)
        {
            if (IsApplicationThread)
            {
                method(null);
                return;
            }
            lock (deferred)
                deferred.Enqueue(method);
        }

        /// <summary>
        /// The host's part: runs, on the application thread, the calls queued from other threads.
        /// </summary>
        public static void RunDeferredCalls()
        {
            while (true)
            {
                DeferredHandler method;
                lock (deferred)
                {
                    if (deferred.Count == 0)
                        return;
                    method = deferred.Dequeue();
                }
                method(null);
            }
        }
    }
}
