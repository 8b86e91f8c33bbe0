using System.Windows;

// Generic.xaml in this assembly holds the default templates of ScreenPanel and ScreenPicker.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
