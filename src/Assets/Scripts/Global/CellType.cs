/// <summary>
/// Kinds a map cell can be, with None as the zero default.
/// </summary>
public enum CellType
{
    None = 0,
    DefaultBorder,
    SpecialBorder,
    Normal,
    Capacitor,
    Resistor,
    GroundMass,
    Star
}
