// Stand-in for the debug panel's (SRDebugger) change notification type; the panel's options
// class itself, with its Sort and DisplayName attributes, is the project's src/SROptions.cs.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
