/// <summary>
/// Shared holder for the decoration content blocks. The decoration files import it with
/// "using static ContentBlock;"; it adds no members of its own that they call.
/// </summary>
public static class ContentBlock
{
}
