
/// <summary>
/// Three categories numbered 0 to 2 in declaration order; ShadowCasters is the default.
/// </summary>
public enum RenderingCategory {
    ShadowCasters,
    Occludees,
    Lit
}
