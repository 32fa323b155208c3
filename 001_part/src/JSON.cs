/*
 * Minimal JSON: objects as Hashtable, arrays as ArrayList, numbers as double, strings, bools and
 * null. JsonDecode returns null on malformed input.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

public class JSON
{
    public static string JsonEncode(object value)
    {
        var sb = new StringBuilder();
        Encode(value, sb);
        return sb.ToString();
    }

    public static object JsonDecode(string json)
    {
        if (json == null) return null;
        var parser = new JSON(json);
        try
        {
            object value = parser.ParseValue();
            parser.SkipWhite();
            return parser.mPos == json.Length ? value : null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    static void Encode(object value, StringBuilder sb)
    {
        if (value == null)
            sb.Append("null");
        else if (value is string)
            EncodeString((string)value, sb);
        else if (value is bool)
            sb.Append((bool)value ? "true" : "false");
        else if (value is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry e in (IDictionary)value)
            {
                if (!first) sb.Append(',');
                first = false;
                EncodeString(e.Key.ToString(), sb);
                sb.Append(':');
                Encode(e.Value, sb);
            }
            sb.Append('}');
        }
        else if (value is IList)
        {
            sb.Append('[');
            bool first = true;
            foreach (object o in (IList)value)
            {
                if (!first) sb.Append(',');
                first = false;
                Encode(o, sb);
            }
            sb.Append(']');
        }
        else if (value is float)
            sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
        else
            sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
    }

    static void EncodeString(string s, StringBuilder sb)
    {
        sb.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }

    // Recursive-descent parser state.
    string mText;
    int mPos;

    JSON(string text)
    {
        mText = text;
    }

    void SkipWhite()
    {
        while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos])) ++mPos;
    }

    char Next()
    {
        if (mPos >= mText.Length) throw new FormatException();
        return mText[mPos++];
    }

    void Expect(string word)
    {
        if (string.CompareOrdinal(mText, mPos, word, 0, word.Length) != 0) throw new FormatException();
        mPos += word.Length;
    }

    object ParseValue()
    {
        SkipWhite();
        if (mPos >= mText.Length) throw new FormatException();
        char c = mText[mPos];
        switch (c)
        {
            case '{': return ParseObject();
            case '[': return ParseArray();
            case '"': return ParseString();
            case 't': Expect("true"); return true;
            case 'f': Expect("false"); return false;
            case 'n': Expect("null"); return null;
            default: return ParseNumber();
        }
    }

    Hashtable ParseObject()
    {
        var table = new Hashtable();
        ++mPos;
        SkipWhite();
        if (mPos < mText.Length && mText[mPos] == '}') { ++mPos; return table; }
        while (true)
        {
            SkipWhite();
            if (mPos >= mText.Length || mText[mPos] != '"') throw new FormatException();
            string key = ParseString();
            SkipWhite();
            if (Next() != ':') throw new FormatException();
            table[key] = ParseValue();
            SkipWhite();
            char c = Next();
            if (c == '}') return table;
            if (c != ',') throw new FormatException();
        }
    }

    ArrayList ParseArray()
    {
        var list = new ArrayList();
        ++mPos;
        SkipWhite();
        if (mPos < mText.Length && mText[mPos] == ']') { ++mPos; return list; }
        while (true)
        {
            list.Add(ParseValue());
            SkipWhite();
            char c = Next();
            if (c == ']') return list;
            if (c != ',') throw new FormatException();
        }
    }

    string ParseString()
    {
        var sb = new StringBuilder();
        ++mPos;
        while (true)
        {
            char c = Next();
            if (c == '"') return sb.ToString();
            if (c != '\\') { sb.Append(c); continue; }
            c = Next();
            switch (c)
            {
                case '"': case '\\': case '/': sb.Append(c); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    if (mPos + 4 > mText.Length) throw new FormatException();
                    sb.Append((char)int.Parse(mText.Substring(mPos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    mPos += 4;
                    break;
                default: throw new FormatException();
            }
        }
    }

    double ParseNumber()
    {
        int start = mPos;
        while (mPos < mText.Length && "+-0123456789.eE".IndexOf(mText[mPos]) >= 0) ++mPos;
        double d;
        if (!double.TryParse(mText.Substring(start, mPos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            throw new FormatException();
        return d;
    }
}
