/*
 * Code-behind for the main window of an audio-device panel: it builds a DeviceState from the
 * window's resources and the info item list, then loads the XAML, and on any failure logs it, may
 * show a message, and closes. InitDevState and InitInfoItems run before InitializeComponent, so
 * both are set when the XAML elements are created. Left clicks on the window are hit-tested in
 * turn against the endpoint dock, the technology list and the endpoint list, and fall back to
 * dragging the window. A slide-out info drawer is moved through LeftDrawerCanvasLeft, and
 * LeftDrawerOpen and InfoIndexDisplayed together decide whether the index or a chosen item's text
 * is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Input;
using DhtWmc.Code;
using VistaHwWrapper;
using DhtWmcRes;
using MelmeNex;
using ThemedControlsLibrary;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DccWpf
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Created by InitDevState from this window's Resources; the slider focus handlers write to
        /// it directly, while other code reads it through the DeviceState property.
        /// </summary>
        DeviceState devState;
        ObservableCollection<IInfoItem> infoItems;
        InfoPageCode infoPageCode = new InfoPageCode();


        /// <summary>
        /// The handlers are ordered from the most specific exception type to System.Exception, so
        /// the two wrapper exceptions get their own log lines and messages.
        /// </summary>
        public Window1()
        {
            try
            {
                InitDevState();
                InitInfoItems();
                InitializeComponent();
            }
            catch (VistaHwWrapper.ExternalEventSynchException)
            {
                Aodev.LogLine("ExternalEventSynchException");
                Close();
                return;
            }
            catch (VistaHwWrapper.HwDetectFailureException)
            {
                Aodev.LogLine("HwDetectFailureException");
                MessageBox.Show(SH.MsgAudioDriverError);
                Close();
                return;
            }
            catch (System.Exception e)
            {
                Aodev.LogLine("Exception");
                Aodev.LogLine(e.ToString() + e.StackTrace);
                MessageBox.Show(SH.MsgInternalError + " " + SH.MsgExiting);
                Close();
                return;
            }

            // DeviceState looks its pictures up through this window. Not reached once the
            // constructor's error handlers have closed the window.
            DeviceState.MyResourceFinder = this;

            int renderTier = (RenderCapability.Tier >> 16);


            InitEventHandlers();
            InitDevStateBinding();
            InitSliderClicks();
        }


        #region Binding properties
        // Using a DependencyProperty as the backing store for TocVisible.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TocVisibleProperty =
            DependencyProperty.Register("TocVisible", typeof(bool), typeof(Window1),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(TocVisiblePropertyChanged)));

        public bool TocVisible
        {
            get { return (bool)GetValue(TocVisibleProperty); }
            set { SetValue(TocVisibleProperty, value); }
        }

        private static void TocVisiblePropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            Window1 wnd1 = (Window1)d;
            bool tocVisible = (bool)e.NewValue;

            return;
        }


        // Using a DependencyProperty as the backing store for InfoItems.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty InfoItemsProperty =
            DependencyProperty.Register("InfoItems", typeof(ObservableCollection<IInfoItem>), typeof(Window1),
            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(InfoItemsPropertyChanged)));

        public ObservableCollection<IInfoItem> InfoItems
        {
            get { return (ObservableCollection<IInfoItem>)GetValue(InfoItemsProperty); }
            set { SetValue(InfoItemsProperty, value); }
        }

        private static void InfoItemsPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            Window1 wnd1 = (Window1)d;
            ObservableCollection<IInfoItem> infoItems = (ObservableCollection<IInfoItem>)e.NewValue;
            return;
        }





        #endregion


        /// <summary>
        /// Copies the helper's items into a new collection, so adding or removing entries here
        /// leaves the helper's own list unchanged.
        /// </summary>
        private void InitInfoItems()
        {
            InfoItems = new ObservableCollection<IInfoItem>(
                    InfoPageCode.Helper.InfoItems);
        }


        /// <summary>
        /// Runs only after InitializeComponent, because the buttons it wires up are created by the
        /// XAML.
        /// </summary>
        private void InitEventHandlers()
        {
            this.PreviewKeyDown += new KeyEventHandler(Window1_PreviewKeyDown);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(Window1_MouseLeftButtonDown);

            BtnInfo.Click += new RoutedEventHandler(BtnInfo_Click);
            BtnClose.Click += new RoutedEventHandler(BtnClose_Click);

            BtnPlay.Click += new RoutedEventHandler(BtnPlay_Click);

            this.Loaded += new RoutedEventHandler(Window1_Loaded);
        }

        /// <summary>
        /// Depth-first walk of the visual tree from dob, tracing each node's type name and adding
        /// each distinct Dispatcher once.
        /// </summary>
        private void FindNumDispatchers(DependencyObject dob, List<Dispatcher> dispatchers)
        {
            Trace.Write(dob.GetType().Name);

            if (!dispatchers.Contains(dob.Dispatcher))
            {
                dispatchers.Add(dob.Dispatcher);
            }

            int childcount = VisualTreeHelper.GetChildrenCount(dob);

            for (int i = 0; i < childcount; i++)
            {
                DependencyObject depChild = VisualTreeHelper.GetChild(dob, i);
                if (depChild != null)
                {
                    FindNumDispatchers(depChild, dispatchers);
                }
            }
        }



        /// <summary>
        /// Both handlers flip Mute, so if one control raised both Checked and Click for a single
        /// click, Mute would flip twice and end where it started.
        /// </summary>
        private void chk2_Checked(object sender, RoutedEventArgs e)
        {
            DeviceState.Mute = !DeviceState.Mute;
        }

        private void chk2_Click(object sender, RoutedEventArgs e)
        {
            DeviceState.Mute = !DeviceState.Mute;
        }


        /// <summary>
        /// Setting LeftDrawerOpen to false when it already holds its default of false does not
        /// raise its change callback, so the drawer position and the info visibility are set here
        /// by explicit calls.
        /// </summary>
        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            LeftDrawerOpen = false;
            ToggleInfoDrawer(false);
            UpdateInfoVisibility();

            // Passes the document currently shown in txtInfo to the info page helper.
            InfoPageCode.InfoText = txtInfo.Document;
        }


        private void BtnPlay_Click(object sender, RoutedEventArgs e)
        {
            DeviceState.CurrentDevice.PlayAudioFile();
        }


        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }



        /// <summary>
        /// Resets to the index view before toggling, so reopening the drawer always starts at the
        /// table of contents.
        /// </summary>
        private void BtnInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            InfoIndexDisplayed = true;

            LeftDrawerOpen = !LeftDrawerOpen;
        }




        public InfoPageCode InfoPageCode
        {
            get { return infoPageCode; }
        }



        /// <summary>
        /// Writes each Image child's offset from the background image to the console; an element
        /// with no Canvas.Left or Canvas.Top set reads as NaN, and so does its offset.
        /// </summary>
        private void ListChildPositionsRelativeToBackImage()
        {
            double BackImageLeft = (double)ImgBackground.GetValue(Canvas.LeftProperty);
            double BackImageTop = (double)ImgBackground.GetValue(Canvas.TopProperty);


            foreach (var childItem in CanvasBackgroundImage.Children)
            {
                Image childItemImg = childItem as Image;

                if (childItemImg != null)
                {
                    double Left = (double)childItemImg.GetValue(Canvas.LeftProperty);
                    double Top = (double)childItemImg.GetValue(Canvas.TopProperty);
                    string txt = string.Format("Name={0}, RelPos= ({1},{2})", childItemImg.Name, Left - BackImageLeft, Top - BackImageTop);
                    Console.Out.WriteLine("{0}", txt);
                }

            }
        }

        /// <summary>
        /// Each slider's GotFocus sets its own focus flag on the device state and clears the other
        /// two, so at most one flag is true after any of these handlers runs.
        /// </summary>
        private void InitSliderClicks()
        {
            SlideDimension.GotFocus += new RoutedEventHandler(
                (s, e) =>
                {
                    devState.DimensionFocused = true;
                    devState.CenterWidthFocused = false;
                    devState.NaturalBassBoostFocused = false;
                });

            SlideCenterWidth.GotFocus += new RoutedEventHandler(
                (s, e) =>
                {
                    devState.DimensionFocused = false;
                    devState.CenterWidthFocused = true;
                    devState.NaturalBassBoostFocused = false;
                });

            SlideNaturalBassBoost.GotFocus += new RoutedEventHandler(
                (s, e) =>
                {
                    devState.DimensionFocused = false;
                    devState.CenterWidthFocused = false;
                    devState.NaturalBassBoostFocused = true;
                });
        }

        private void InitDevState()
        {
            devState = new DeviceState(this.Resources);
        }


        public DeviceState DeviceState
        {
            get { return devState; }
        }


        /// <summary>
        /// Binds the tech and logo images to DeviceState's TechImage and LogoImage; with no mode
        /// given, Image.Source takes its default binding mode.
        /// </summary>
        private void InitDevStateBinding()
        {
            Binding bTech = new Binding();
            bTech.Source = devState;
            bTech.Path = new PropertyPath("TechImage");
            ImgTech.SetBinding(Image.SourceProperty, bTech);

            Binding bLogo = new Binding();
            bLogo.Source = devState;
            bLogo.Path = new PropertyPath("LogoImage");
            ImgLogo.SetBinding(Image.SourceProperty, bLogo);
        }




        /// <summary>
        /// The position is taken relative to elem, and the comparisons are strict, so a click
        /// exactly on the left or top edge, or at ActualWidth or ActualHeight, counts as outside.
        /// </summary>
        private bool InBounds(FrameworkElement elem, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(elem);

            return
                0d < p.X && p.X < elem.ActualWidth &&
                0d < p.Y && p.Y < elem.ActualHeight;
        }



        /// <summary>
        /// Only the dock branch marks the event handled; the list branches just return, so in none
        /// of the three cases does the window start a drag.
        /// </summary>
        private void Window1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (InBounds(DockCurrentEndpoint, e))
            {
                DeviceState.IsExpanded = true;
                e.Handled = true;

                return;
            }

            if (InBounds(ListTechnologies, e))
            {
                PassClickToTechCheckBox(e);
                return;
            }

            if (InBounds(ListEndpoints, e))
            {
                PassClickToEndpointCombo(e);
                return;
            }

            DragMove();
        }


        /// <summary>
        /// Collects TextBlocks whose exact type is TextBlock, takes the first one under the pointer
        /// whose Text equals some endpoint's Title, selects that endpoint and collapses the list;
        /// if two endpoints share a title, IndexOf yields the first one.
        /// </summary>
        private void PassClickToEndpointCombo(MouseButtonEventArgs e)
        {
            ArrayList objectsOfType = new ArrayList();
            FindAllDependencyObsOfType(ListEndpoints, typeof(TextBlock), objectsOfType);

            foreach (TextBlock txtBlock in objectsOfType)
            {
                if (InBounds(txtBlock, e))
                {
                    foreach (FentetiaDevice dev in DeviceState.Endpoints)
                    {
                        if (txtBlock.Text == dev.Title)
                        {
                            DeviceState.SelectedIndex = DeviceState.Endpoints.IndexOf(dev);

                            DeviceState.IsExpanded = false;

                            bool bDef = DeviceState.CurrentDevice.Core.IsDefaultRenderDevice;

                            return;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Toggles every checkbox under the pointer; IsChecked is a nullable bool, so a checkbox in
        /// the indeterminate null state stays null after the negation.
        /// </summary>
        private void PassClickToTechCheckBox(MouseButtonEventArgs e)
        {
            List<CheckBox> checkboxes = new List<CheckBox>();

            FindAllCheckBoxes(ListTechnologies, checkboxes);

            foreach (CheckBox cb in checkboxes)
            {
                if (InBounds(cb, e))
                {
                    cb.IsChecked = !cb.IsChecked;
                }
            }
        }


        /// <summary>
        /// Same depth-first walk as FindAllDependencyObsOfType but matching with an as-cast, so
        /// subclasses of CheckBox are included as well.
        /// </summary>
        private void FindAllCheckBoxes(DependencyObject dob, List<CheckBox> checkboxes)
        {
            Trace.Write(dob.GetType().Name);

            CheckBox checkBox = dob as CheckBox;

            if (checkBox != null)
            {
                if (!checkboxes.Contains(checkBox))
                {
                    checkboxes.Add(checkBox);
                }
            }

            int childcount = VisualTreeHelper.GetChildrenCount(dob);

            for (int i = 0; i < childcount; i++)
            {
                DependencyObject depChild = VisualTreeHelper.GetChild(dob, i);
                if (depChild != null)
                {
                    FindAllCheckBoxes(depChild, checkboxes);
                }
            }
        }



        /// <summary>
        /// Compares with GetType() == tp, so only elements of exactly that type match and derived
        /// types are skipped; Contains keeps each element from being added twice.
        /// </summary>
        private void FindAllDependencyObsOfType(DependencyObject dob, Type tp, ArrayList objectsOfType)
        {
            Trace.Write(dob.GetType().Name);

            if (dob.GetType() == tp)
            {
                if (!objectsOfType.Contains(dob))
                {
                    objectsOfType.Add(dob);
                }
            }

            int childcount = VisualTreeHelper.GetChildrenCount(dob);

            for (int i = 0; i < childcount; i++)
            {
                DependencyObject depChild = VisualTreeHelper.GetChild(dob, i);
                if (depChild != null)
                {
                    FindAllDependencyObsOfType(depChild, tp, objectsOfType);
                }
            }
        }


        #region Dependency properties

        // Using a DependencyProperty as the backing store for LeftDrawerOpen.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LeftDrawerOpenProperty =
            DependencyProperty.Register("LeftDrawerOpen", typeof(bool), typeof(Window1),
            new PropertyMetadata(false, new PropertyChangedCallback(OnLeftDrawerOpenChanged)));
        public bool LeftDrawerOpen
        {
            get { return (bool)GetValue(LeftDrawerOpenProperty); }
            set { SetValue(LeftDrawerOpenProperty, value); }
        }

        /// <summary>
        /// Moves the drawer first, then recomputes which info elements are visible for the new
        /// state.
        /// </summary>
        private static void OnLeftDrawerOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Window1).ToggleInfoDrawer((bool)e.NewValue);
            (d as Window1).UpdateInfoVisibility();
        }




        // Using a DependencyProperty as the backing store for LeftDrawerCanvasLeft.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LeftDrawerCanvasLeftProperty =
            DependencyProperty.Register("LeftDrawerCanvasLeft", typeof(double), typeof(Window1),
            new PropertyMetadata(-174d, new PropertyChangedCallback(OnLeftDrawerCanvasLeftChanged)));
        /// <summary>
        /// Defaults to -174, which with a background at Canvas.Left 0 falls on the side that
        /// ToggleInfoDrawer counts as open.
        /// </summary>
        public double LeftDrawerCanvasLeft
        {
            get { return (double)GetValue(LeftDrawerCanvasLeftProperty); }
            set { SetValue(LeftDrawerCanvasLeftProperty, value); }
        }

        private static void OnLeftDrawerCanvasLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion


        /// <summary>
        /// Derives the drawer's current state from its position, not from LeftDrawerOpen: an offset
        /// from the background of -50 or less counts as open. Example with the background at 0: the
        /// default -174 counts as open, so ToggleInfoDrawer(false) adds 170 to reach -4, and a
        /// later ToggleInfoDrawer(true) subtracts 170 back to -174. A call that asks for the state
        /// the drawer is already in returns with no change.
        /// </summary>
        private void ToggleInfoDrawer(bool bOpen)
        {
            double distFromClosedPos = LeftDrawerCanvasLeft - Canvas.GetLeft(ImgBackground);

            bool bDrawerOpen = !(distFromClosedPos > -50d);

            if (bDrawerOpen == bOpen)
            {
                return;
            }

            double nOffset = 170d;

            if (bDrawerOpen)
            {
                LeftDrawerCanvasLeft = LeftDrawerCanvasLeft + nOffset;
            }
            else
            {
                LeftDrawerCanvasLeft = LeftDrawerCanvasLeft - nOffset;
            }
        }


        /// <summary>
        /// F1 toggles the drawer but, unlike BtnInfo_Click, keeps whichever info view was last
        /// shown.
        /// </summary>
        private void Window1_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.F1 == e.Key)
            {
                LeftDrawerOpen = !LeftDrawerOpen;
            }
        }


        #region Dependency properties
        // Using a DependencyProperty as the backing store for infoIndexDisplayed.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty infoIndexDisplayedProperty =
            DependencyProperty.Register("InfoIndexDisplayed", typeof(bool), typeof(Window1), new PropertyMetadata(true, OnInfoIndexDisplayedChanged));
        /// <summary>
        /// Defaults to true, so the index is what shows the first time the drawer opens.
        /// </summary>
        protected bool InfoIndexDisplayed
        {
            get { return (bool)GetValue(infoIndexDisplayedProperty); }
            set { SetValue(infoIndexDisplayedProperty, value); }
        }

        private static void OnInfoIndexDisplayedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Window1).UpdateInfoVisibility();
        }
        #endregion


        private void linkBack_Click(object sender, RoutedEventArgs e)
        {
            InfoIndexDisplayed = true;
        }


        /// <summary>
        /// With the drawer open, either the index or the pair of back link and info text is shown,
        /// never both; with it closed, all three are collapsed.
        /// </summary>
        private void UpdateInfoVisibility()
        {
            if (LeftDrawerOpen)
            {
                SetVisible(TocPanel, InfoIndexDisplayed);
                SetVisible(linkBack, !InfoIndexDisplayed);
                SetVisible(txtInfo, !InfoIndexDisplayed);
            }
            else
            {
                SetVisible(TocPanel, false);
                SetVisible(linkBack, false);
                SetVisible(txtInfo, false);
            }
        }


        /// <summary>
        /// Collapsed rather than Hidden, so a hidden element gives up its layout space; a null
        /// element is ignored.
        /// </summary>
        public static void SetVisible(UIElement ui, bool visible)
        {
            if (ui != null)
            {
                ui.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        #region Dependency properties
        public static readonly DependencyProperty InfoTextRtfDocumentProperty =
            DependencyProperty.Register("InfoTextRtfDocument", typeof(FlowDocument), typeof(Window1),
            new FrameworkPropertyMetadata(null,
            new PropertyChangedCallback(InfoTextRtfDocumentPropertyChanged)));
        public FlowDocument InfoTextRtfDocument
        {
            get { return (FlowDocument)GetValue(InfoTextRtfDocumentProperty); }
            set { SetValue(InfoTextRtfDocumentProperty, value); }
        }

        /// <summary>
        /// Pushes each new document, null included, straight into txtInfo.
        /// </summary>
        private static void InfoTextRtfDocumentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wnd = (d as Window1);
            var newDoc = (e.NewValue as FlowDocument);
            wnd.txtInfo.Document = newDoc;
        }
        #endregion


        /// <summary>
        /// Each click replaces any earlier binding on InfoTextRtfDocument with a one-way binding to
        /// the clicked item's InfoRtf, passed through the string-to-FlowDocument converter. The
        /// switch to the text view happens even when the sender is not a LinkLabel or its Tag is
        /// not an IInfoItem, in which case the previous document stays in place.
        /// </summary>
        private void linkLable_Click(object sender, RoutedEventArgs e)
        {
            LinkLabel lnk = sender as LinkLabel;

            if (null != lnk)
            {
                IInfoItem item = lnk.Tag as IInfoItem;

                if (null != item)
                {
                    Binding bRtfText = new Binding();

                    bRtfText.Source = item;
                    bRtfText.Path = new PropertyPath("InfoRtf");
                    bRtfText.Mode = BindingMode.OneWay;
                    bRtfText.Converter = new ConverterStringToFlowDocument();

                    this.SetBinding(InfoTextRtfDocumentProperty, bRtfText);
                }
            }

            InfoIndexDisplayed = false;
            return;
        }


        public string VersionString
        {
            get
            {
                return Aodev.VersionString;
            }
        }
    }
}
