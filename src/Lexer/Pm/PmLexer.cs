/*
 * Splits text into tokens, reading it line by line and trying regex definitions in order at the
 * current position. All of this happens in the constructor, so the results and the state are ready
 * once it returns. Each match becomes a token with line, column and running offsets, and later
 * definitions that also match add their names to it. Runs of text that no definition matches are
 * gathered into ERR tokens and their offsets are recorded, which sets the state to
 * LexicalAnalysisFail. Dispose only closes the reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KxParser.Lexer.Common;

namespace KxParser.Lexer.Pm {
    public sealed class PmLexer : IDisposable
    {
        /// <summary>
        /// The two definition errors stop the constructor before any input is read.
        /// LexicalAnalysisFail means the input was read but some text matched no definition.
        /// </summary>
        public enum ELexerState
        {
            TokenUsedReservedWordError,
            LexicalAnalysisFail,
            TokenNameEmpty,
            OK,
        }

        /// <summary>
        /// Tokens are kept in input order, and an ERR token is inserted ahead of the token that
        /// ended its run.
        /// </summary>
        private List<Token> _kxTokens = new List<Token>();
        private ELexerState _state;
        private string _tokenContents;
        /// <summary>
        /// _lineNumber counts every line read, empty ones included. _lineIndex is the column in the
        /// current line, and _totalIndex is the offset over all lines, with line breaks not
        /// counted.
        /// </summary>
        private int _lineNumber;
        private int _lineIndex;
        private int _totalIndex;
        private readonly string[] _ignoredTokens;
        private readonly TextReader _reader;
        private readonly TokenDefinition[] _tokenDefinitions;
        /// <summary>
        /// The unlexed rest of the current line, or null once the reader has no more lines.
        /// </summary>
        private string _lineRemaining;
        /// <summary>
        /// Gets one running offset for each character that matched nothing.
        /// </summary>
        private List<int> _errorIndexes = new List<int>();
        /// <summary>
        /// Characters that end an unmatched run early, so that matching can start again at them.
        /// </summary>
        private string[] _errorDelimiters;

        public PmLexer(TextReader reader, TokenDefinition[] tokenDefinitions, string[] errorDelimiters, string[] ignoredTokens)
        {
            _state = ELexerState.OK;

            _reader = reader;
            _errorDelimiters = errorDelimiters;
            _ignoredTokens = ignoredTokens;

            // Only the caller's definitions are checked, so the built-in "$" definition added next
            // is allowed although "$" is reserved.
            if (!tokenDefinitions.All(tokenDefinition => !Global.LexerReservedWords.Contains(tokenDefinition.Token)))
                _state = ELexerState.TokenUsedReservedWordError;

            // The built-in definition comes first, so a literal "$" always lexes as the end
            // marker, ahead of any user pattern that would also match it.
            _tokenDefinitions = new TokenDefinition[] { new TokenDefinition("\\$", Global.Ender) }.Concat(tokenDefinitions).ToArray();
            foreach (TokenDefinition tokenDefinition in _tokenDefinitions)
            {
                if (string.IsNullOrEmpty(tokenDefinition.Token.ToString()))
                    _state = ELexerState.TokenNameEmpty;
            }

            // After a failed check no input is read and the token list stays empty.
            if (_state != ELexerState.OK)
                return;

            ReadNextInputLine();

            if (!DoLexicAnalysis())
                _state = ELexerState.LexicalAnalysisFail;
        }

        public ELexerState GetState()
        {
            return _state;
        }

        public Token[] GetAllTokens()
        {
            return _kxTokens.ToArray();
        }

        public Token[] GetErrorTokens()
        {
            return _kxTokens.Where(et => et.Name.Equals(Global.ErrorTokenName)).ToArray();
        }

        private void ReadNextInputLine()
        {
            do
            {
                // Empty lines are skipped but still counted, so LineNumber matches the line in the
                // source text.
                _lineRemaining = _reader.ReadLine();
                if (_lineRemaining != null)
                {
                    _lineNumber++;
                    _lineIndex = 0;
                }
            } while (_lineRemaining != null && _lineRemaining.Length == 0);
        }

        public Token[] GetNonIgnoredTokens()
        {
            return _kxTokens.Where(t => !t.IsIgnored).ToArray();
        }

        private bool DoLexicAnalysis()
        {
            string errorToken = "";

            if (_state != ELexerState.OK)
                return false;

            while (_lineRemaining != null)
            {
                bool found = false;
                // Definitions are tried in order and the first non-zero match wins, so order sets
                // priority, not match length. A pattern that matches only empty text counts as no
                // match.
                for (int i = 0; i < _tokenDefinitions.Length; i++)
                {
                    TokenDefinition tokenDefinition = _tokenDefinitions[i];
                    int match = tokenDefinition.Matcher.Match(_lineRemaining);
                    if (match > 0)
                    {
                        found = true;
                        _tokenContents = _lineRemaining.Substring(0, match);
                        _lineRemaining = _lineRemaining.Substring(match);

                        // EndIndex is inclusive: a 3-character match at column 4 spans 4 to 6.
                        // Ignored tokens stay in the list, and GetNonIgnoredTokens leaves them
                        // out.
                        _kxTokens.Add(new Token()
                        {
                            Name = tokenDefinition.Token.ToString(),
                            Content = _tokenContents,
                            IsIgnored = _ignoredTokens.Contains(tokenDefinition.Token),
                            LineNumber = _lineNumber,
                            StartIndex = _lineIndex,
                            EndIndex = _lineIndex + match - 1,
                            TotalIndex = _totalIndex,
                        });

                        // Only definitions after the winning one are checked, and each counts if
                        // it matches at the start of the text. For example, a keyword pattern
                        // listed before an identifier pattern yields a keyword token that also
                        // carries the identifier name.
                        FindMoreTokenMatches(i + 1, _tokenContents);

                        _lineIndex += match;
                        _totalIndex += match;

                        // The error text ends where a token was just matched, so it is put before
                        // that token to keep the order, before the next line is read.
                        if (!string.IsNullOrEmpty(errorToken))
                            AddErrorToken(ref errorToken, false, false);

                        // A line is finished only when nothing of it is left. Reading then moves
                        // to the next non-empty line, or ends the loop with null.
                        if (_lineRemaining.Length == 0)
                            ReadNextInputLine();

                        break;
                    }
                }

                // Unmatched text is taken one character at a time until the line ends or the next
                // character is an error delimiter, and then matching is tried again from there.
                // Runs with no match between them grow the same error text.
                if (!found)
                {
                    do
                    {
                        _errorIndexes.Add(_totalIndex);

                        errorToken += _lineRemaining[0];
                        _lineRemaining = _lineRemaining.Substring(1, _lineRemaining.Length - 1);
                        _lineIndex++;
                        _totalIndex++;

                        // At the end of a line the run is stored at once, so error text never
                        // carries over into the next line.
                        if (_lineRemaining.Length == 0)
                        {
                            AddErrorToken(ref errorToken, false, true);
                            ReadNextInputLine();
                            break;
                        }

                    } while (_lineRemaining != null && _lineRemaining.Length > 0 && !_errorDelimiters.Contains(_lineRemaining[0].ToString()));
                }
            }

            // Error text still pending when the input runs out is added last, after both indexes
            // move on by one.
            if (!string.IsNullOrEmpty(errorToken))
            {
                _lineIndex++;
                _totalIndex++;
                AddErrorToken(ref errorToken, true, false);
            }

            // Any unmatched character fails the analysis, and no end marker is then appended.
            if (_errorIndexes.Count > 0)
                return false;

            // When the input had no literal "$", an end-marker token is appended at the final
            // position, so a successful result always holds one.
            var exists = _kxTokens.Any(token => token.Name.Equals(Global.Ender));
            if (!exists) _kxTokens.Add(new Token
            {
                Name = Global.Ender,
                Content = Global.Ender,
                IsIgnored = false,
                StartIndex = _lineIndex,
                EndIndex = _lineIndex,
                TotalIndex = _totalIndex,
            });

            return true;
        }

        /// <summary>
        /// Builds an ignored ERR token from the pending text and clears that text through the ref.
        /// Unless lastInLine is set, the length of the last token is taken off, because the
        /// positions already include a token matched after the error. With neither flag set, the
        /// ERR token is inserted before that token. Example: in "ab+", with "+" both a token and a
        /// delimiter, the column is 3 after "+", so the error spans 3-2-1=0 to 3-1-1=1.
        /// </summary>
        private void AddErrorToken(ref string errorToken, bool isLast, bool lastInLine)
        {
            var token = new Token()
            {
                Name = Global.ErrorTokenName,
                Content = errorToken,
                IsIgnored = true,
                LineNumber = _lineNumber,
                StartIndex = _lineIndex - errorToken.Length - (lastInLine ? 0 : _kxTokens.Last().Content.Length),
                EndIndex = _lineIndex - (lastInLine ? 0 : _kxTokens.Last().Content.Length) - 1,
                TotalIndex = _totalIndex - errorToken.Length - (lastInLine ? 0 : _kxTokens.Last().Content.Length)
            };

            if (!isLast && !lastInLine)
            {
                int size = _kxTokens.Count;
                _kxTokens.Insert(size - 1, token);
            }
            else
            {
                _kxTokens.Add(token);
            }

            errorToken = "";
        }

        private void FindMoreTokenMatches(int startPosition, string content)
        {
            for (int i = startPosition; i < _tokenDefinitions.Length; i++)
            {
                TokenDefinition tokenDefinition = _tokenDefinitions[i];
                int match = tokenDefinition.Matcher.Match(content);
                if (match > 0)
                {
                    _kxTokens.Last().AdditionalNames.Add(tokenDefinition.Token.ToString());
                }
            }
        }

        public int[] GetErrorIndexes()
        {
            return _errorIndexes.ToArray();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }

    /// <summary>
    /// Pairs an anchored regex with a token object. The object's ToString becomes the token name,
    /// and its equality with reserved and ignored names drives PmLexer's checks.
    /// </summary>
    public sealed class TokenDefinition
    {
        public readonly IMatcher Matcher;
        public readonly object Token;
        
        public TokenDefinition(string regex, object token)
        {
            Matcher = new RegexMatcher(regex);
            Token = token;
        }

        public override string ToString()
        {
            return string.Format("{0} <=> {1}", Token, Matcher);
        }
    }
}
