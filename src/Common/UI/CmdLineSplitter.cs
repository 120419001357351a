/*
 * Splits a command line into arguments at whitespace outside double quotes, honoring backslash
 * escapes; the split callback carries quote and escape state from one character to the next, and
 * each piece is then trimmed, unquoted and unescaped, with empty pieces dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.Common.UI
{
    public static class CmdLineSplitter
    {
        public static IEnumerable<string> SplitCommandLine (string commandLine)
        {
            // Both flags are captured by the lambda below, so whether a character splits depends
            // on the characters before it.
            bool inQuotes = false;
            bool isEscaping = false;
            return
                from arg in commandLine.Split(c =>
                {
                    // A backslash is never a split point and makes the next character literal, so
                    // an escaped quote does not toggle quoting.
                    if (c == '\\' && !isEscaping)
                    {
                        isEscaping = true;
                        return false;
                    }

                    if (c == '\"' && !isEscaping)
                    { // Determine if we're inside a quoted section.
                        inQuotes = !inQuotes;
                    }

                    isEscaping = false;
                    return !inQuotes && Char.IsWhiteSpace(c);
                })
                .Select(arg => TrimMatchingQuotes(arg.Trim(), '\"').Replace("\\\"", "\""))
                where !string.IsNullOrEmpty(arg)
                select arg;
        }

        static string TrimMatchingQuotes(this string input, char quote)
        { // Trims the quotes.
            if ((input.Length >= 2) && (input[0] == quote) && (input[input.Length - 1] == quote))
                return input.Substring(1, input.Length - 2);

            return input;
        }

        static IEnumerable<string> Split(this string str, Func<char, bool> controller)
        { // Splits based on a function.
            var nextPiece = 0;

            for (var c = 0; c < str.Length; c++)
            {
                if (controller(str[c]))
                {
                    yield return str.Substring(nextPiece, c - nextPiece);
                    nextPiece = c + 1;
                }
            }

            yield return str.Substring(nextPiece);
        }
    }
}
