/*
 * Turns a JSON-like text into a tree of JsonNode objects in one left-to-right pass over its
 * characters. Parse tracks three things: the node being filled, held in current; a Stack of
 * enclosing containers, used to return to a parent after a nested value closes; and a
 * StringBuilder that collects the pending token. Each structural character acts on those three.
 * ParseQuotedString reads quoted text, and ParseValue turns a bare token into a typed value. The
 * instance also records the deepest stack size seen, across every Parse call made on it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal sealed class JsonParser
{
    /// <summary>
    /// A running maximum. Parse only raises it and never resets it, so it carries over between
    /// calls on the same instance.
    /// </summary>
    int maximumDepth = 0;

    public JsonParser() { }

    public int NestingDepth { get { return maximumDepth; } set { maximumDepth = value; } }

    /// <summary>
    /// Returns whatever is in current once the last closing bracket has popped the final stack
    /// entry. Throws ErrorCodeException, with the character index, when the stack is left
    /// unbalanced or a token appears in the wrong context.
    /// </summary>
    public JsonNode Parse(string str) 
    {
        JsonNode current = null;
        JsonProperty property = null;
        // True while the pending token came from a quoted string. Any unquoted character sets it
        // back to false, so ParseValue converts only bare tokens such as 42 or true.
        bool isQuoted = false;

        StringBuilder sb = null;

        // like backtrace stack.
        Stack<JsonNode> stack = null;

        int i = 0;

        sb = new StringBuilder();
        stack = new Stack<JsonNode>();

        for (; i < str.Length; )
        {
            char ch = str[i];

            // je white space preskoc
            if (Char.IsWhiteSpace(ch))
            {
                ++i;
                continue;
            }

            switch (ch)
            {
                // The new object pushes itself, so the matching '}' pops it back into current. It
                // is attached to the enclosing property or array, and an object placed directly
                // inside an object without a key is rejected.
                case '{':
                    {
                        JsonObject obj = new JsonObject();
                        stack.Push(obj);

                        if (null != current)
                        {
                            if (current.IsObject)
                                throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition[" + i + "], invalid obj context.", i);

                            current.Add(obj);
                        }

                        sb.Length = 0;

                        current = obj;

                        // Depth counts stack entries, so {"a":{}} raises it to 2.
                        if (stack.Count > NestingDepth)
                            NestingDepth = stack.Count;
                    }
                    break;
                // Unlike '{', a nested array pushes its enclosing container rather than itself, so
                // ']' restores that container into current. Only a root array, seen with an empty
                // stack, pushes itself, and ']' then leaves that array as the result.
                case '[':
                    {
                        JsonArray arrayValue = new JsonArray();

                        if (null != current)
                        {
                            // 기존의 current는

                            current.Add(arrayValue);

                            // current를 다시 백업.
                            stack.Push(current);
                        }
                        else
                        {
                            if (stack.Count == 0)
                                stack.Push(arrayValue);
                            else
                                throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], invalid array context.", i);
                        }

                        sb.Length = 0;

                        current = arrayValue;

                        if (stack.Count > NestingDepth)
                            NestingDepth = stack.Count;
                    }
                    break;
                // At '}', any pending bare token becomes the value of the current property. A
                // token with no property to hold it, or a property that never received a value, is
                // an error.
                case '}':
                    {
                        // obj context end.
                        if (stack.Count == 0)
                            throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], invalid obj context.", i);

                        property = current as JsonProperty;

                        if (sb.Length != 0)
                        {
                            if (property != null)
                            {
                                property.Value = ParseValue(sb, isQuoted);
                            }
                            else throw new ErrorCodeException(string.Format("invalid property token [{0}] before '{{'.", sb) + "Failed to deserialize <" + str + "> startPosition [" + i + "], invalid obj context.", i);
                        }
                        else
                        {
                            if (property != null)
                            {
                                if (property.Value == null)
                                    throw new ErrorCodeException("invalid empty property token before '{'." + "Failed to deserialize <" + str + "> startPosition [" + i + "], invalid obj context.", i);
                            }
                        }

                        // Pops the object pushed by its own '{' back into current; a following ','
                        // then climbs to the parent through Peek.
                        current = stack.Pop() as JsonObject;

                        if (null == current)
                            throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], invalid. obj context.", i);

                        sb.Length = 0;

                    }
                    break;
                case ']':
                    {
                        if (stack.Count == 0)
                            throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], invalid. obj context.");

                        // A bare token before ']' is the last array element. Quoted elements were
                        // already added when their closing quote was read.
                        if (current is JsonArray)
                        {
                            if (sb.Length != 0)
                            {
                                current.Add(ParseValue(sb, isQuoted));
                            }
                        }

                        // Restores the container pushed by '[', or the root array itself.
                        current = stack.Pop();

                        sb.Length = 0;
                    }
                    break;
                // A key must be quoted; a quoted empty key "" passes this check. The key text
                // becomes a new property on the current object, and that property becomes current
                // so the next value lands in it.
                case ':':
                    {
                        if (sb.Length == 0 && false == isQuoted)
                            throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], invalid obj context.", i);

                        if (false == isQuoted)
                            throw new ErrorCodeException(string.Format("invalid property token[{0}].", sb) + "Failed to deserialize <" + str + "> startPosition [" + i + "], invalid obj context.", i);

                        var tokenValue = sb.ToString();//just getting strings
                        sb.Length = 0;
                        property = new JsonProperty(tokenValue, null);

                        var container = current as JsonObject;
                        if (false == (current is JsonObject))
                            throw new ErrorCodeException("token ':' only context for BsonProperty." + "Failed to deserialize <" + str + "> startPosition [" + i + "], invalid. obj context.", i);

                        container.Add(property);
                        current = property;
                    }
                    break;
                // The whole quoted string is read at once and i is left on its closing quote, so
                // the ++i below steps past it. Inside an array or property the text is added
                // immediately as a string value; otherwise it stays in sb as a key for ':'.
                case '"':
                    {
                        isQuoted = true;
                        i = ParseQuotedString(sb, i, str);

                        // next state, it has '}' comma, etc
                        if (current != null)
                        {
                            // current context
                            if (current.IsArray || current.IsProperty)
                            {
                                current.Add(ParseValue(sb, isQuoted));
                                sb.Length = 0;
                            }

                            // After a property value, Peek returns the enclosing object. After a
                            // key, Peek returns that same object, so current is unchanged. Inside
                            // an array, current stays the array.
                            if (false == current.IsArray)
                                current = stack.Peek();
                        }
                    }
                    break;
                // A comma ends the pending element: a bare token is added to the current array or
                // property, and outside an array current moves back to the object on top of the
                // stack. In {"a":1,"b":2}, the comma adds 1 to property a, then Peek makes the
                // object current again for "b".
                case ',':
                    {
                        bool isPropertyValueSetter = false;

                        // like .. property value.

                        if (sb.Length > 0)
                        {
                            if (current == null || current.IsObject)
                                throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], unrecognized token.", i);

                            current.Add(ParseValue(sb, isQuoted));
                            sb.Length = 0;
                        }

                        if (false == current.IsArray)
                            isPropertyValueSetter = true;

                        if (isPropertyValueSetter)
                        {
                            if (stack.Count == 0)
                                throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], invalid. obj context.", i);

                            current = stack.Peek();
                        }
                    }
                    break;
                // Every other character, including digits, letters and minus signs, builds up a
                // bare token. Whitespace was skipped earlier, so "1 2" collects as 12.
                default:
                    sb.Append(str[i]);

                    isQuoted = false;

                    break;
            }

            ++i;
        }

        // Leftover entries mean a '{' or '[' was never closed.
        if (0 != stack.Count)
            throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition [" + i + "], invalid backTrace stack depth.", i);

        return current;
    }

    // return string or value;
    static private object ParseValue(StringBuilder strValue, bool isQuoted)
    {
        // Quoted text is always returned as a string. Bare text is tried as null, then int, long,
        // double and bool, in that order. So 42 gives an int, 3000000000 (beyond int range) a
        // long, 1.5e3 the double 1500 under invariant culture, and True a bool; anything else
        // comes back as the raw string.
        string value = strValue.ToString();

        if (false == isQuoted)
        {
            // null, bool, number

            if (value == "null")
                return null;

            int value_int;
            if (int.TryParse(value, out value_int))
                return value_int;

            long value_longlong;
            if (long.TryParse(value, out value_longlong))
                return value_longlong;

            double value_double;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out value_double))
                return value_double;

            bool value_boolean;
            if (bool.TryParse(value, out value_boolean))
                return value_boolean;
        }

        return value;
    }

    // \ u unicode -> ..  
    // \r \n \t \f

    static private int ParseQuotedString(StringBuilder strValue, int index, string str)
    {
        // Starts just after the opening quote and appends the unescaped characters to strValue.
        // Returns the index of the closing quote, and throws if the input ends first.
        var i = index + 1;

        for (; i < str.Length;)
        {
            char ch = str[i];

            // Escapes are sorted by comparing the character after the backslash with 'b'. Higher
            // letters go to the switch; lower characters '"' and '/' are kept without the
            // backslash, and any other lower character keeps its backslash.
            if (ch == '\\')
            {
                ch = str[i += 1];

                if(ch == '\\')
                {
                    strValue.Append(ch);
                }
                else if(ch == 'b')
                {
                    strValue.Append('\b');
                }
                else if(ch > 'b')
                {
                    switch (ch)
                    {
                        case 'u':
                        {
                            var hex = str.Substring(i + 1, 4);

                            i += 4;

                            strValue.Append((char)int.Parse(hex, NumberStyles.AllowHexSpecifier));
                            break;
                        }
                        case 't':
                        {
                            strValue.Append('\t');
                            break;
                        }
                        case 'n':
                        {
                            strValue.Append('\n');
                            break;
                        }
                        case 'f':
                        {
                            strValue.Append('\f');
                            break;
                        }
                        case 'r':
                        {
                            strValue.Append('\r');
                            break;
                        }
                        // Unlisted escapes, s included, pass through with their backslash, so \x
                        // stays as two characters.
                        case 's':
                        default:
                        {
                            strValue.Append('\\');
                            strValue.Append(ch);
                            break;
                        }
                    }
                }
                else
                {
                    if (ch != '"' && ch != '/')
                        strValue.Append('\\');
                    strValue.Append(ch);
                }
            }
            else
            {
                if (ch == '"')
                {
                    return i;
                }

                strValue.Append(ch);
            }
            i++;
        }
        
        // Reached only when no closing quote was found, so the reported position equals the input
        // length.
        throw new ErrorCodeException("Failed to deserialize <" + str + "> startPosition[" + i + "], invalid obj context.", i);
    }
}
