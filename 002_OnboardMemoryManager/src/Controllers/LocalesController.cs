/*
 * Finds which UI cultures have satellite resources for the app's Resources type, lists them sorted
 * by title, and picks or applies the thread's UI culture. ListAvailableLocales probes every
 * culture once and caches the names, so the constructor and GetLocale share one list. GetLocale
 * prefers the exact UI culture name and falls back to its two-letter language. SetLocale raises
 * PropertyChanged with the locale name as the property name.
 */
using OnboardMemoryManager.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;

namespace OnboardMemoryManager.Controllers
{
    public class LocalesController
    {
        public readonly List<LocaleInfo> Locales = new List<LocaleInfo>();
        public event PropertyChangedEventHandler PropertyChanged;

        private List<string> _availableLocales = null;

        public LocalesController()
        {
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            foreach (string locale in ListAvailableLocales())
            {
                foreach (CultureInfo c in cultures)
                {
                    // Pairs each available name with its CultureInfo to obtain a display title.
                    if (c.Name == locale)
                    {
                        Locales.Add(new LocaleInfo() { Name = c.Name, Title = c.DisplayName });
                        break;
                    }
                }
            }
            // String.Compare here is culture-sensitive, so ordering follows the UI culture current
            // at construction.
            Locales.Sort((a, b) => { return String.Compare(a.Title, b.Title); });
        }

        public string GetLocale()
        {
            string currentlocale = Thread.CurrentThread.CurrentUICulture.Name;
            string currentlanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;

            var list = ListAvailableLocales();

            foreach (string l in list)
            {
                if (l == currentlocale)
                {
                    return currentlocale;
                }
            }

            foreach (string l in list)
            {
                if (l == currentlanguage) //only kicks in if currentculture is not available, ui culture can be neutral
                {
                    return currentlanguage;
                }
            }

            // Null when neither name is available. For example, with UI culture "de-AT" and only
            // "de" available, the first loop misses and the second returns "de".
            return null;
        }

        public void SetLocale(string Locale)
        {
            // An unknown name throws here, before the thread's culture is changed or any event is
            // raised.
            CultureInfo ci = new CultureInfo(Locale);
            Thread.CurrentThread.CurrentUICulture = ci;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Locale));
        }

        /**
         * This method is a hack to list all available locales from a satelitte assembly.
         * If true was passed to GetResources method of resourcemanager, due to
         * how .NET framework caches assemblies, your distribution will occupy
         * 2+ times of necessary space.
         **/
        public List<string> ListAvailableLocales()
        {
            // Filled on the first call only, and the same list instance is returned afterwards, so
            // callers that modify it change the cache.
            if (_availableLocales == null)
            {
                _availableLocales = new List<string>();

                ResourceManager rm = new ResourceManager(typeof(Resources));

                CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

                foreach (CultureInfo culture in cultures)
                {
                    try
                    {
                        // Passing tryParents false makes a culture count only when it has its own
                        // resources, not ones inherited from a parent or neutral culture.
                        if (rm.GetResourceSet(culture, true, false) != null)
                        {
                            if (culture.TwoLetterISOLanguageName != "iv") //ignore invariant culture resources
                                _availableLocales.Add(culture.Name);
                        }
                    }
                    catch (CultureNotFoundException e)
                    {
                        Console.WriteLine($"{culture} is not available or is an invalid culture identifier. " + e.ToString());
                    }
                }
            }
            return _availableLocales;
        }
    }
}
