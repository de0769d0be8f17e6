namespace Munin.Scanning;

/// <summary>PlatformDefault picks the platform's own driver; Twain and Wia force one.</summary>
public enum ScanDriver { PlatformDefault, Twain, Wia }

public enum ColorMode { BlackWhite, Color }

public enum PaperSide { Simplex, Duplex }

public enum PageSizeOption { Auto, A4 }
