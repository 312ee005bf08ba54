using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// The AcText supports text decoration and symbol tokens.
    /// 
    /// 
    /// A text string may have decorations. 
    /// These can be controlled with the following string options:
    ///
    ///%%U	Start/Stop all text following this option as underlined. 
    ///%%O	Start/Stop all following text with overline.
    ///%%K	Start/Stop strikethrough of all following text.
    ///
    ///That is, everything after a '%%U' token is underlined, everything after the '%%O' token is overlined, everything after the '%%K' token is struck out.
    ///
    ///These tokens can be nested on top of one another; a decoration is active while an odd number of tokens of that type has been found.
    ///Tokens do not carry to next new line.
    ///
    ///The tokens themselves are removed from the displayed text, which is split into Runs with the matching TextDecorations.
    /// 
    /// There are some predefined symbols defined such as:
    ///%%D	Degrees
    ///%%C	Diameter
    ///%%P	Plus/Minus
    ///
    ///
    /// </summary>
    public class AcTextBlock : TextBlock
    {
        #region Public Properties

        public string AcText { 
            get {
                return (string)GetValue(AcTextProperty); 
            }
            set {
                SetValue(AcTextProperty, value);
            }
        }

        #endregion

        #region Attributes

        private static string[] _tokens = { _underlineToken, _overlineToken, _strikethroughToken };
        private const string _underlineToken = "%%U";

        private const string _overlineToken = "%%O";
        private const string _strikethroughToken = "%%K";
        private const string _degreeSymbolToken = "%%D";
        private const string _diameterSymbolToken = "%%C";
        private const string _plusMinusSymbolToken = "%%P";
        private const char _degreeCharacter = '\u00b0';
        private const char _diameterCharacter = '\u00d8';
        private const char _plusMinusCharacter = '\u00b1';

        private static Tuple<string, char>[] _symTokenCharTuples = 
            {   new Tuple<string, char>(_degreeSymbolToken, _degreeCharacter),
                new Tuple<string, char>(_diameterSymbolToken, _diameterCharacter),
                new Tuple<string, char>(_plusMinusSymbolToken, _plusMinusCharacter)};

        #endregion

        public AcTextBlock() : base()
        {
            

        }

        #region Properties

        public static readonly DependencyProperty AcTextProperty =
            DependencyProperty.Register("AcText",
            typeof(string),
            typeof(AcTextBlock), new PropertyMetadata(string.Empty, AcTextPropertyChanged));
        #endregion

        /// <summary>
        /// Appends one closing token for each decoration token that occurs an odd number of times,
        /// so every decoration is switched off by the end of the text. Example: "%%Uab%%O%%U" has
        /// two %%U and one %%O, so only "%%O" is appended. Null or empty input is returned
        /// unchanged. Matching here is ordinal, so lower-case tokens are not counted.
        /// </summary>
        public static string ConvertToWellFormedAcText(string acText)
        {
            if (string.IsNullOrEmpty(acText))
            {
                return acText;
            }

            string tmpAcTxt = acText;
            Dictionary<string, int> inutToMultipleOfTokensFound = new Dictionary<string, int>();
            while (!string.IsNullOrEmpty(tmpAcTxt))
            {
                string tokenFound;
                int indexOfTokenFound = IndexOfMatchedToken(tmpAcTxt, out tokenFound);

                if (0 > indexOfTokenFound)   // No token found
                {
                    break;
                }
                else
                {
                    if (false == inutToMultipleOfTokensFound.ContainsKey(tokenFound))
                    {
                        inutToMultipleOfTokensFound[tokenFound] = 0;
                    }

                    ++inutToMultipleOfTokensFound[tokenFound];

                    // Cutting the text past each match keeps the loop moving forward and ends it
                    // after at most one pass per token.
                    tmpAcTxt = tmpAcTxt.Substring(indexOfTokenFound + tokenFound.Length);
                }
            }

            tmpAcTxt = acText;
            // Tokens are appended in dictionary order; only their count matters for display, so
            // the order of the suffix does not change the decorations.
            foreach (var kvp in inutToMultipleOfTokensFound)
            {
                if (IsOddNumber(kvp.Value))
                {
                    tmpAcTxt += kvp.Key;
                }
            }

            return tmpAcTxt;
        }

        /// <summary>
        /// Change event for the AcText.
        /// Re initiates the creation of the associated Inlines.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void AcTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AcTextBlock acTextBlock = d as AcTextBlock;
            if (null == acTextBlock)
            {
                return;
            }

            acTextBlock.UpdateInlines();
        }

        /// <summary>
        /// Rebuilds the Inlines from the AcText, adding decorations (underline, strikeout, overline) to the text runs for display.
        /// </summary>
        private void UpdateInlines()
        {
            // Inlines are always cleared first, so an empty or null AcText leaves the block blank
            // rather than showing stale runs.
            Inlines.Clear();

            string rawText = AcText;
            if (string.IsNullOrEmpty(rawText))
            {
                return;
            }

            // Symbol codes become characters before decoration tokens are scanned; only the
            // all-upper and all-lower spellings are replaced, so a mixed form such as "%%d" with
            // other casing stays as text.
            foreach (var tuple in _symTokenCharTuples)
            {
                // First, replace all the upper case tokens
                string tokenToBeReplaced = tuple.Item1;
                string tokenReplacement = new string(tuple.Item2, 1);
                rawText = rawText.Replace(tokenToBeReplaced, tokenReplacement);
                // Then, replace all the lower case tokens 
                tokenToBeReplaced = tokenToBeReplaced.ToLower();
                rawText = rawText.Replace(tokenToBeReplaced, tokenReplacement);
            }

            List<string> tokensFound = new List<string>();
            while (!string.IsNullOrEmpty(rawText))
            {
                string tokenFound;
                // Here we uppercase the raw string to solve a case sensitivity issue for these tokens
                int indexOfTokenFound = IndexOfMatchedToken(rawText.ToUpper(), out tokenFound);
                int indexOfNewLine = rawText.IndexOf('\n');
                if (0 > indexOfTokenFound)   // No token found
                {
                    string newRtxtAfterNewLine = null;
                    // If there's a new line, we may need to change the decoration of the remaining raw text because the decorations may be affected by new line.
                    if (0 <= indexOfNewLine && 0 < tokensFound.Count)
                    {
                        newRtxtAfterNewLine = rawText.Substring(indexOfNewLine + 1);
                        rawText = rawText.Substring(0, indexOfNewLine + 1);
                    }

                    var normalRun = new Run(rawText);
                    normalRun.TextDecorations = TokensToDecorations(tokensFound);
                    Inlines.Add(normalRun);

                    if (string.IsNullOrEmpty(newRtxtAfterNewLine))
                    {
                        break;
                    }
                    else
                    {
                        // Since no token remains, the text after the line break needs no further
                        // scanning and is added plainly in one run.
                        Inlines.Add(new Run(newRtxtAfterNewLine));
                        break;
                    }
                }

                // A line break before the next token ends the current line's decorations: the run
                // stops at the break, the token list is reset, and the token is found again on the
                // next pass. Example: "%%Ua\nb%%Uc" gives "a\n" underlined, then "b" plain, then
                // "c" underlined.
                bool isNewLineJustBeforeToken = 0 <= indexOfNewLine && indexOfNewLine < indexOfTokenFound;
                // An index of zero means the token sits at the start, so there is no text to emit
                // before it.
                if (0 < indexOfTokenFound)
                {
                    // 1st, Add text without the token found.
                    // If there's new line before the token, the substring should end with the new line index.
                    // Add a new line into the string is because we need to rearrange the decorations
                    var normalRun = new Run(rawText.Substring(0, isNewLineJustBeforeToken ? indexOfNewLine + 1 : indexOfTokenFound));
                    normalRun.TextDecorations = TokensToDecorations(tokensFound);
                    Inlines.Add(normalRun);
                }

                if (isNewLineJustBeforeToken)
                {
                    rawText = rawText.Substring(indexOfNewLine+1);
                    // Clearing here is what keeps tokens from carrying onto the next line.
                    tokensFound.Clear();
                }
                else
                {
                    // 2nd, push the token to the list and remove the found token from the raw text
                    tokensFound.Add(tokenFound);
                    rawText = rawText.Substring(indexOfTokenFound + tokenFound.Length);
                }
            }
        }

        /// <summary>
        /// Search for a token then once found return the token and the indexofthe token in the search string.
        /// </summary>
        /// <param name="rawText"></param>
        /// <param name="tokenMatched"></param>
        /// <returns></returns>
        private static int IndexOfMatchedToken(string rawText, out string tokenMatched)
        {
            tokenMatched = null;
            int matchedTokenIndex = -1;
            if (string.IsNullOrEmpty(rawText))
            {
                return matchedTokenIndex;
            }

            // Picks the earliest token in the text; on equal indexes the first one in _tokens
            // wins. The comparison is ordinal and case-sensitive, so callers pass upper-cased text
            // when both cases should match.
            foreach (var token in _tokens)
            {
                int tokenIndex = rawText.IndexOf(token, StringComparison.Ordinal);
                if (0 <= tokenIndex)
                {
                    if (matchedTokenIndex < 0 || tokenIndex < matchedTokenIndex)
                    {
                        matchedTokenIndex = tokenIndex;
                        tokenMatched = token;
                    }
                }
            }

            return matchedTokenIndex;
        }

        /// <summary>
        /// Counts the tokens found so far for the text being appended to the Textblock.Inlines property.
        /// For each of Underline, StrikeThrough and Overline found an odd number of times, that type is added to the TextDecorationCollection.
        /// </summary>
        /// <param name="tokensFound"></param>
        /// <returns></returns>
        private static TextDecorationCollection TokensToDecorations(List<string> tokensFound)
        {
            // Returns null rather than an empty collection when nothing is active, so a run
            // carries no decorations.
            if (null == tokensFound || tokensFound.Count == 0)
            {
                return null;
            }

            int numOfUndelineTokenFound = 0;
            int numOfOverlineTokenFound = 0;
            int numOfStrikethroughTokenFound = 0;
            foreach (var tkn in tokensFound)
            {
                switch (tkn)
                {
                    case AcTextBlock._underlineToken:
                        ++numOfUndelineTokenFound;
                        break;
                    case AcTextBlock._overlineToken:
                        ++numOfOverlineTokenFound;
                        break;
                    case AcTextBlock._strikethroughToken:
                        ++numOfStrikethroughTokenFound;
                        break;
                }
            }

            TextDecorationCollection result = new TextDecorationCollection();
            // A decoration is on when its token has been seen an odd number of times, so every
            // second token switches it off again.
            if(IsOddNumber(numOfUndelineTokenFound))
            {
                result.Add(System.Windows.TextDecorations.Underline);
            }

            if (IsOddNumber(numOfOverlineTokenFound))
            {
                result.Add(System.Windows.TextDecorations.OverLine);
            }

            if (IsOddNumber(numOfStrikethroughTokenFound))
            {
                result.Add(System.Windows.TextDecorations.Strikethrough);
            }

            if (result.Count <= 0)
            {
                return null;
            }

            return result;
        }

        private static bool IsOddNumber(int num) 
        {
            // Works for negative values too, since two's complement keeps the low bit of an odd
            // number set.
            return (num & 1) == 1;
        }
    }
}
