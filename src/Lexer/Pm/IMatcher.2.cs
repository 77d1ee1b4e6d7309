namespace KxParser.Lexer.Pm
{
    /// <summary>
    /// A lexer pattern test on a piece of text, returning an integer result.
    /// </summary>
    public interface IMatcher
    {
        int Match(string text);
    }
}
