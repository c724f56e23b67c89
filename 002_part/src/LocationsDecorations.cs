/*
 * Pairs a location with its ground and sea decoration lists.
 */
using System;

[Serializable]
public class LOCATIONSDECORATIONS
{
    public LOCATIONS locationName;
    public Decoration[] groundDecorations;
    public Decoration[] seaDecorations;
}
