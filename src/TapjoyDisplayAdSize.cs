/*
 * Display ad sizes, each carrying a Description attribute with its size as text, such as 320x50,
 * from System.ComponentModel.
 */
using System.ComponentModel;

public enum TapjoyDisplayAdSize {
    [Description("320x50")]
	SIZE_320X50,
    [Description("640x100")]
    SIZE_640X100,
    [Description("768x90")]
    SIZE_768X90
}
