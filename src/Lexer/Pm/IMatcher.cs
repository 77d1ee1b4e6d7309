namespace KxParser.Lexer.Pm {
    /// <summary>
    /// A lexer pattern test on a piece of text, returning an integer result.
    /// Returns the length of a match at the start of the text, or zero when there is none.
    /// </summary>
    public interface IMatcher
    {
        int Match(string text);
    }
}
