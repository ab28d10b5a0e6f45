/*
 * Converts between JSON text and plain .NET objects in both directions. Deserialize drives a
 * Parser, a cursor over the text. Its recursive ParseValue picks the object, array, string,
 * literal or number reader from the next non-whitespace character, and all readers advance one
 * shared position. Every syntax error surfaces as a FormatException, which Deserialize turns into
 * null. Serialize walks a value recursively, choosing the output form by runtime type in a fixed
 * order and escaping text through SerializeString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DALTETEC.JSON
{
    /// <summary>
    /// Parses JSON text into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double,
    /// bool and null. Returns null when the text is not valid JSON.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                Parser parser = new Parser(json);
                object value = parser.ParseValue();
                // Trailing whitespace is allowed, but anything else after the first complete value
                // rejects the whole text: "[1] x" returns null, not the list.
                parser.SkipWhitespace();
                if (!parser.AtEnd)
                {
                    return null;
                }
                return value;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static string Serialize(object value)
        {
            StringBuilder builder = new StringBuilder();
            SerializeValue(value, builder);
            return builder.ToString();
        }

        /// <summary>
        /// The order of the type tests matters. string is itself IEnumerable and Enum is
        /// IConvertible, so each is tested before those broader branches; otherwise strings would
        /// come out as arrays of characters and enums as their names.
        /// </summary>
        static void SerializeValue(object value, StringBuilder builder)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value is string)
            {
                SerializeString((string)value, builder);
            }
            else if (value is bool)
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary<string, object>)
            {
                builder.Append('{');
                bool first = true;
                foreach (KeyValuePair<string, object> pair in (IDictionary<string, object>)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    SerializeString(pair.Key, builder);
                    builder.Append(':');
                    SerializeValue(pair.Value, builder);
                    first = false;
                }
                builder.Append('}');
            }
            else if (value is System.Collections.IEnumerable)
            {
                builder.Append('[');
                bool first = true;
                foreach (object item in (System.Collections.IEnumerable)value)
                {
                    if (!first)
                    {
                        builder.Append(',');
                    }
                    SerializeValue(item, builder);
                    first = false;
                }
                builder.Append(']');
            }
            else if (value is float || value is double || value is decimal)
            {
                // The round-trip format with the invariant culture keeps a dot as the decimal
                // point whatever the locale: 0.5f is written 0.5 and 1e20 as 1E+20.
                builder.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is Enum)
            {
                // Enums are written as their underlying number, so they read back as a long, not
                // as the enum.
                builder.Append(Convert.ToInt64(value));
            }
            else if (value is IConvertible)
            {
                // Integers and the other IConvertible values are written unquoted, using the
                // invariant culture.
                builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                // Anything else is written as its ToString result, in quotes.
                SerializeString(value.ToString(), builder);
            }
        }

        static void SerializeString(string text, StringBuilder builder)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            builder.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            builder.Append(c);
                        }
                        break;
                }
            }
            builder.Append('"');
        }

        class Parser
        {
            readonly string text;
            /// <summary>
            /// Index of the next unread character; every reader leaves it just past what it
            /// consumed.
            /// </summary>
            int position;

            public Parser(string text)
            {
                this.text = text;
            }

            public bool AtEnd
            {
                get { return position >= text.Length; }
            }

            public void SkipWhitespace()
            {
                while (position < text.Length && char.IsWhiteSpace(text[position]))
                {
                    position++;
                }
            }

            /// <summary>
            /// Throwing here, instead of returning a sentinel, lets every reader treat running off
            /// the end as an ordinary syntax error.
            /// </summary>
            char Peek()
            {
                if (position >= text.Length)
                {
                    throw new FormatException("Unexpected end of JSON");
                }
                return text[position];
            }

            /// <summary>
            /// Expect skips leading whitespace itself, so callers need not do so before a
            /// structural character.
            /// </summary>
            void Expect(char c)
            {
                SkipWhitespace();
                if (Peek() != c)
                {
                    throw new FormatException("Expected '" + c + "' at " + position);
                }
                position++;
            }

            public object ParseValue()
            {
                SkipWhitespace();
                char c = Peek();
                switch (c)
                {
                    case '{': return ParseObject();
                    case '[': return ParseArray();
                    case '"': return ParseString();
                    // ParseWord only checks that the word starts here. In "truex" the trailing x
                    // is left over and rejected later, by the enclosing reader or by Deserialize.
                    case 't': ParseWord("true"); return true;
                    case 'f': ParseWord("false"); return false;
                    case 'n': ParseWord("null"); return null;
                    default:
                        // A leading '+' or '.' does not start a number here, though ParseNumber
                        // would scan either once a number has started.
                        if (c == '-' || char.IsDigit(c))
                        {
                            return ParseNumber();
                        }
                        throw new FormatException("Unexpected '" + c + "' at " + position);
                }
            }

            void ParseWord(string word)
            {
                // This compares word.Length characters ordinally. When fewer characters remain, as
                // with a text ending in "tru", the result is nonzero and the word is rejected.
                if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0)
                {
                    throw new FormatException("Expected " + word + " at " + position);
                }
                position += word.Length;
            }

            Dictionary<string, object> ParseObject()
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                Expect('{');
                SkipWhitespace();
                // {} is handled separately because the loop below always expects a key first. A
                // trailing comma, as in {"a":1,}, therefore fails in ParseString on the '}'.
                if (Peek() == '}')
                {
                    position++;
                    return result;
                }
                while (true)
                {
                    SkipWhitespace();
                    // ParseString does not skip whitespace itself, hence the call just above it. A
                    // key must be a quoted string, so {a:1} throws.
                    string key = ParseString();
                    Expect(':');
                    // A repeated key overwrites the earlier one: {"a":1,"a":2} yields a = 2.
                    result[key] = ParseValue();
                    SkipWhitespace();
                    // The separator is consumed before it is checked, so the error below reports
                    // position - 1, the offending character itself.
                    char c = Peek();
                    position++;
                    if (c == '}')
                    {
                        return result;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("Expected ',' or '}' at " + (position - 1));
                    }
                }
            }

            List<object> ParseArray()
            {
                List<object> result = new List<object>();
                Expect('[');
                SkipWhitespace();
                // An empty array is handled up front because the loop parses a value before any
                // separator. A trailing comma, as in [1,], fails in ParseValue on the ']'.
                if (Peek() == ']')
                {
                    position++;
                    return result;
                }
                while (true)
                {
                    result.Add(ParseValue());
                    SkipWhitespace();
                    char c = Peek();
                    position++;
                    if (c == ']')
                    {
                        return result;
                    }
                    if (c != ',')
                    {
                        throw new FormatException("Expected ',' or ']' at " + (position - 1));
                    }
                }
            }

            /// <summary>
            /// Expects the position to be on the opening quote and returns with it just past the
            /// closing one. Every character other than a backslash or a quote is copied as it is,
            /// raw control characters included.
            /// </summary>
            string ParseString()
            {
                if (Peek() != '"')
                {
                    throw new FormatException("Expected string at " + position);
                }
                position++;
                StringBuilder builder = new StringBuilder();
                while (true)
                {
                    char c = Peek();
                    position++;
                    if (c == '"')
                    {
                        return builder.ToString();
                    }
                    if (c != '\\')
                    {
                        builder.Append(c);
                        continue;
                    }
                    char escaped = Peek();
                    position++;
                    switch (escaped)
                    {
                        case '"': builder.Append('"'); break;
                        case '\\': builder.Append('\\'); break;
                        case '/': builder.Append('/'); break;
                        case 'b': builder.Append('\b'); break;
                        case 'f': builder.Append('\f'); break;
                        case 'n': builder.Append('\n'); break;
                        case 'r': builder.Append('\r'); break;
                        case 't': builder.Append('\t'); break;
                        case 'u':
                            // Four characters must remain after the u, and non-hex ones make
                            // int.Parse throw a FormatException. Each escape yields one UTF-16
                            // unit, so a surrogate pair arrives as two escapes that together form
                            // one character.
                            if (position + 4 > text.Length)
                            {
                                throw new FormatException("Bad unicode escape");
                            }
                            builder.Append((char)int.Parse(text.Substring(position, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            position += 4;
                            break;
                        default:
                            throw new FormatException("Bad escape at " + position);
                    }
                }
            }

            /// <summary>
            /// Scans a loose run of digits, signs, dots and exponent markers, and lets TryParse
            /// decide whether it is valid. "42" gives the long 42 and "4.2e1" gives the double 42.
            /// "1-2" is a single token that neither parse accepts, so it throws.
            /// </summary>
            object ParseNumber()
            {
                int start = position;
                bool isFloat = false;
                while (position < text.Length)
                {
                    char c = text[position];
                    if (char.IsDigit(c) || c == '-' || c == '+')
                    {
                        position++;
                    }
                    else if (c == '.' || c == 'e' || c == 'E')
                    {
                        isFloat = true;
                        position++;
                    }
                    else
                    {
                        break;
                    }
                }
                string number = text.Substring(start, position - start);
                long longValue;
                // An integer too large for long, such as 9223372036854775808, fails here and is
                // returned as a double instead.
                if (!isFloat && long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue))
                {
                    return longValue;
                }
                double doubleValue;
                if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                {
                    return doubleValue;
                }
                // Tokens such as "-", "1e" or "1.2.3" pass the scan but not either parse, and end
                // up here.
                throw new FormatException("Bad number '" + number + "'");
            }
        }
    }
}
