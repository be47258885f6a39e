using System.Resources;
using System.Windows;

// The SDK generates the other assembly attributes from the project file.

// Properties/Resources.resx is the English fallback; other languages come from satellite
// assemblies (de/OnboardMemoryManager.resources.dll).
[assembly: NeutralResourcesLanguage("en")]

// No theme-specific dictionaries; the generic one (Themes/Generic.xaml) is in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
