using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;

namespace DhtWmcRes
{
   /// <summary>
   /// Reads every static string property of a resource wrapper type through reflection. Names,
   /// values and a per-culture name-to-value table are cached per instance. StringResourceValues
   /// are read once, in whatever culture is in effect at that first read; each culture's table
   /// holds the values read in that culture.
   /// </summary>
   public class LocalizedStringSource
    {
        /// <summary>
        /// For class 'MyResources', this will be a type literal of form:
        ///   typeof(MyResouurces.Properties.Resources)
        /// </summary>
        public System.Type ResourceWrapperType
        {
            get { return resourceWrapperType; }
        }
 
        
        static public LocalizedStringSource DefaultSource
        {
            get
            {
                if (null == defaultSource)
                    defaultSource = new LocalizedStringSource(typeof(DhtWmcRes.Properties.Resources));
                return defaultSource;
            }
        }

        public LocalizedStringSource(System.Type resourceWrapperType)
        {
            if (null == resourceWrapperType)
                throw new ArgumentNullException("resourceWrapperType");
            this.resourceWrapperType = resourceWrapperType;
        }

        /// <summary>
        /// Null resets to the UI culture captured when this instance was created.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get
            {
                return currentCulture;
            }
            set
            {
                if (null == value)
                    currentCulture = defaultCulture;
                else
		            currentCulture = value;
            }
        }

        /// <summary>
        /// A name that is not a string property of the wrapper type throws KeyNotFoundException.
        /// </summary>
        public string GetString(string sResourceName)
        {
            EnsureContainsKey(currentCulture);

            Dictionary<string, string> dicStringToString = tableCultureToResourceDictionary[currentCulture];

            return dicStringToString[sResourceName];
        }


        /// <summary>
        /// Builds the table for currentCulture on first use from the values read in that culture.
        /// </summary>
        private void EnsureContainsKey(CultureInfo culture)
        {
            bool bAlreadyReadInThisCulture = tableCultureToResourceDictionary.ContainsKey(currentCulture);
            if (!bAlreadyReadInThisCulture)
            {
                // read everything in this culture.
                   // build from what is in memory (which also came from reading .resx)

                string [] names = this.StringResourceNames;
                string [] values = this.GetLocalizedStringResourceValues(currentCulture.Name);
                Dictionary<string, string> dicStringToString =
                    new Dictionary<string, string>(names.Length);
                // The two arrays share indices, so names[i] maps to values[i].
                tableCultureToResourceDictionary[currentCulture] = dicStringToString;
                for (int i = 0; i < names.Length; ++i)
                {
                    dicStringToString[names[i]] = values[i];
                }
           }

        } // EnsureContainsKey

        /// <summary>
        /// Filled lazily by ListStringResources on first read.
        /// </summary>
        public string[] StringResourceNames
        {
            get
            {
                if (null == stringResourceNames)
                    ListStringResources();
                return stringResourceNames;
            }
        }

        public string[] StringResourceValues
        {
            get
            {
                if (null == stringResourceValues)
                {
                    stringResourceValues = new string[StringResourceNames.Length];

                    System.Type type = this.ResourceWrapperType;
                    if (null == type)
                        throw new System.ApplicationException("Could not get type of:" +
                            type.FullName);

                    // Filled in the same order as stringResourceNames, so index i in both arrays
                    // refers to the same resource.
                    int i = 0;
                    foreach (string sProp in stringResourceNames)
                    {
                        System.Reflection.PropertyInfo pi =
                            type.GetProperty(sProp,
                            System.Reflection.BindingFlags.Public |
                            System.Reflection.BindingFlags.Static |
                            System.Reflection.BindingFlags.NonPublic);
                        // Static property, so there is no target instance. A generated wrapper's
                        // getter resolves the value in the culture in effect at this moment.
                        stringResourceValues[i++] = (string) pi.GetValue(null, null);
                    }
                }
                return stringResourceValues;
            }
        }

        /// <summary>
        /// Null returns this instance's cached values. Otherwise a fresh instance is created in a
        /// new AppDomain while the thread UI culture is the requested one, so its first read
        /// happens in that culture. The domain is unloaded before returning. An unknown culture
        /// name throws before the thread culture changes.
        /// </summary>
        public string [] GetLocalizedStringResourceValues(string culture)
        {
            if (null == culture)
                return this.StringResourceValues;

            //Return a new array with values
            //all localized to the culture specified

            //Create new AppDomain in which to load a LocalizedStringSource instance.
            //The resource wrapper type is the type we'll search for within that assembly.
            AppDomain myAppDomain = AppDomain.CreateDomain(
                "AppDomain_" + culture);

            //If we didn't set the current culture (to culture), then only one type
            //(the type we are reading into an array) needs to be loaded into the app
            //domain so that we can retrieve the translated values.  But we will set
            //culture so that other resources are eagerly loaded when the Assembly is loaded.
            CultureInfo saveCultureInfo = Thread.CurrentThread.CurrentUICulture;
            CultureInfo newCultureInfo = new CultureInfo(culture);
            Thread.CurrentThread.CurrentUICulture = newCultureInfo;
            
            //Load the assembly containing the current class' type.
            //The type loaded in the new app domain must be in an assembly with
            //publicly-accessible Resources. Here we use the same type as the 
            //one we are instantiation, with our instructions to retrieve Strings.
            Type myType = this.GetType();
            // Loads this class's own assembly, by full name, into the new domain.
            System.Reflection.Assembly newAsm = myAppDomain.Load(myType.Assembly.FullName);


            // need an instance of our class with CultureInfo specified.
            object objNewSource = newAsm.CreateInstance(myType.FullName,
                true,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public,
                null  /* default binder */,
                new object[] {this.ResourceWrapperType},
                newCultureInfo,
                null /* no activation attributes */
                ); 

            // Both return paths restore the saved UI culture. A null instance yields an empty
            // array, not null.
            if (null != objNewSource)
            {
                LocalizedStringSource newSource = (LocalizedStringSource) objNewSource;
                string[] newValues = newSource.StringResourceValues;
                Thread.CurrentThread.CurrentUICulture = saveCultureInfo;
                AppDomain.Unload(myAppDomain);
                return newValues;
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = saveCultureInfo;
                AppDomain.Unload(myAppDomain);
                return new String[0];
            }
        } // GetLocalizedStringResourceValue

        /// <summary>
        /// Collects the names of all static string properties, public and non-public, in
        /// GetProperties order. That order is not guaranteed, but StringResourceValues follows this
        /// array, so the pairing holds.
        /// </summary>
        public void ListStringResources()
        {
            System.Type type = ResourceWrapperType;
            if (null == type)
                throw new System.ApplicationException("Could not get type of:  " + 
                    "LocalizeTest.Properties.Resources");
            List<System.Reflection.PropertyInfo> listPi = new List<System.Reflection.PropertyInfo>();
            System.Reflection.PropertyInfo[] pis =
                type.GetProperties(System.Reflection.BindingFlags.Public |
                                   System.Reflection.BindingFlags.Static | 
                                   System.Reflection.BindingFlags.NonPublic);
            foreach (System.Reflection.PropertyInfo pi in pis)
            {
                // Skips non-string properties such as ResourceManager and Culture.
                if (typeof(string) == pi.PropertyType)
                {
                    listPi.Add(pi);
                }
            }
            stringResourceNames = new String[listPi.Count];
            int n = 0;
            foreach (System.Reflection.PropertyInfo pi in listPi)
            {
                stringResourceNames[n++] = pi.Name;
            }
        } // ListStringResources()

        private static LocalizedStringSource defaultSource = null;
        private System.Type resourceWrapperType;

        /// <summary>
        /// Both are captured from the creating thread's UI culture at construction. The default is
        /// what a null CurrentCulture restores.
        /// </summary>
        private System.Globalization.CultureInfo defaultCulture =
            System.Threading.Thread.CurrentThread.CurrentUICulture;
        private System.Globalization.CultureInfo currentCulture =
            System.Threading.Thread.CurrentThread.CurrentUICulture;

        /// <summary>
        /// One name-to-value table per culture, filled lazily by EnsureContainsKey.
        /// </summary>
        private Dictionary<System.Globalization.CultureInfo,
            Dictionary<string, string> > tableCultureToResourceDictionary =
                    new Dictionary<System.Globalization.CultureInfo,
                    Dictionary<string, string>>();
        private string [] stringResourceNames = null;
        private string [] stringResourceValues = null;
    }   // public class LocalizedStringSource
} // namespace DhtWmcRes
