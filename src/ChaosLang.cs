/// <summary>
/// Language choices, numbered in declaration order with English at zero.
/// </summary>
public enum ChaosLang { English, Japanese, Chinese, Spanish, Korean, French, German, Russian, Developer, Zzyzx }
