using System.Windows;

// Control styles, such as TouchScrollViewer's, are in this assembly's Themes/Generic.xaml.
// The tests build the library without it (configuration Tests): Mono, which runs them, has no
// PresentationFramework and can't open an assembly carrying this attribute to a friend.
#if !TESTS
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
#endif
