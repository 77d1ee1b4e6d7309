namespace KxParser.Lexer.Pm {
    /// <summary>
    /// Returns the length of a match at the start of the text, or zero when there is none.
    /// </summary>
    public interface IMatcher
    {
        int Match(string text);
    }
}
