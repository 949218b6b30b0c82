/*
 * Parses JSON text with a small recursive-descent parser. JsonDecode makes one Parser over the
 * text, and ParseValue looks at the next character to pick the object, array, string, keyword or
 * number reader. Every reader advances one shared index and calls ParseValue again for nested
 * values. JsonDecode catches any exception raised while reading and turns it into null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace LanroNix.Utilities
{
    /// <summary>
    /// Decodes JSON text: objects as Hashtable, arrays as ArrayList, integral numbers as int (long when larger),
    /// other numbers as double. Empty or malformed text gives null.
    /// </summary>
    public static class JSON
    {
        public static object JsonDecode(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                Parser parser = new Parser(json);
                object value = parser.ParseValue();
                parser.SkipWhitespace();
                // Text after the first value fails, e.g. "1 2" gives null. The literal null also
                // decodes to null, so a null result alone does not mean an error.
                return parser.AtEnd ? value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private sealed class Parser
        {
            private readonly string text;
            /// <summary>
            /// Position of the next unread character; it only moves forward.
            /// </summary>
            private int index;

            public Parser(string text)
            {
                this.text = text;
            }

            public bool AtEnd
            {
                get { return index == text.Length; }
            }

            public object ParseValue()
            {
                SkipWhitespace();
                switch (Peek())
                {
                    case '{':
                        return ParseObject();
                    case '[':
                        return ParseArray();
                    case '"':
                        return ParseString();
                }

                // Keywords match by prefix, so "trueX" reads true and leaves X for the caller,
                // where it then fails.
                if (Match("true"))
                {
                    return true;
                }
                if (Match("false"))
                {
                    return false;
                }
                if (Match("null"))
                {
                    return null;
                }
                // Anything else is read as a number. An unexpected character gives an empty number
                // text, which double.Parse rejects.
                return ParseNumber();
            }

            private Hashtable ParseObject()
            {
                Hashtable table = new Hashtable();
                // Skips the '{' that ParseValue has already seen.
                index++;
                SkipWhitespace();
                if (Peek() == '}')
                {
                    index++;
                    return table;
                }

                while (true)
                {
                    SkipWhitespace();
                    // Keys must be strings, so a trailing comma as in {"a":1,} throws here.
                    if (Peek() != '"')
                    {
                        throw new FormatException();
                    }
                    string key = ParseString();
                    SkipWhitespace();
                    Expect(':');
                    // A repeated key keeps its last value.
                    table[key] = ParseValue();
                    SkipWhitespace();
                    char c = Next();
                    if (c == '}')
                    {
                        return table;
                    }
                    if (c != ',')
                    {
                        throw new FormatException();
                    }
                }
            }

            private ArrayList ParseArray()
            {
                ArrayList list = new ArrayList();
                // Skips the '['. A trailing comma as in [1,] makes ParseValue read ']' as a
                // number, which throws.
                index++;
                SkipWhitespace();
                if (Peek() == ']')
                {
                    index++;
                    return list;
                }

                while (true)
                {
                    list.Add(ParseValue());
                    SkipWhitespace();
                    char c = Next();
                    if (c == ']')
                    {
                        return list;
                    }
                    if (c != ',')
                    {
                        throw new FormatException();
                    }
                }
            }

            private string ParseString()
            {
                StringBuilder builder = new StringBuilder();
                // Skips the opening quote. Next throws at the end of text, so an unterminated
                // string fails.
                index++;
                while (true)
                {
                    char c = Next();
                    if (c == '"')
                    {
                        return builder.ToString();
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }

                    c = Next();
                    switch (c)
                    {
                        case '"':
                        case '\\':
                        case '/':
                            builder.Append(c);
                            break;
                        case 'b':
                            builder.Append('\b');
                            break;
                        case 'f':
                            builder.Append('\f');
                            break;
                        case 'n':
                            builder.Append('\n');
                            break;
                        case 'r':
                            builder.Append('\r');
                            break;
                        case 't':
                            builder.Append('\t');
                            break;
                        case 'u':
                            builder.Append((char)int.Parse(text.Substring(index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture));
                            index += 4;
                            break;
                        default:
                            throw new FormatException();
                    }
                }
            }

            private object ParseNumber()
            {
                int start = index;
                // Collects any run of these characters without checking their order; the parse
                // calls below reject bad runs such as "1-2".
                while (index < text.Length && "+-0123456789.eE".IndexOf(text[index]) >= 0)
                {
                    index++;
                }
                string number = text.Substring(start, index - start);

                long whole;
                // Example: "42" gives int 42, "3000000000" gives a long, and "1e3" gives double
                // 1000; a leading '+' is also accepted.
                if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
                {
                    if (whole >= int.MinValue && whole <= int.MaxValue)
                    {
                        return (int)whole;
                    }
                    return whole;
                }
                // Integers beyond the long range fail TryParse and fall through to here, so they
                // come back as a double.
                return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            private bool Match(string word)
            {
                // Compares the next word.Length characters ordinally; near the end of text, the
                // shorter run simply fails to match.
                if (string.CompareOrdinal(text, index, word, 0, word.Length) != 0)
                {
                    return false;
                }
                index += word.Length;
                return true;
            }

            public void SkipWhitespace()
            {
                while (index < text.Length && char.IsWhiteSpace(text[index]))
                {
                    index++;
                }
            }

            /// <summary>
            /// Throws FormatException at the end of text, so every reader that runs out of input
            /// fails the same way.
            /// </summary>
            private char Peek()
            {
                if (index >= text.Length)
                {
                    throw new FormatException();
                }
                return text[index];
            }

            private char Next()
            {
                char c = Peek();
                index++;
                return c;
            }

            private void Expect(char expected)
            {
                if (Next() != expected)
                {
                    throw new FormatException();
                }
            }
        }
    }
}
