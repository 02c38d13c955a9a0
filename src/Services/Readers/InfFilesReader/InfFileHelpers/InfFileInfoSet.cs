/*
 * Parses an INF file in two passes. The first pass splits each logical line into a section, an
 * unquoted key and its fields, and keeps them as raw tuples. The second builds the [Strings] table
 * and resolves %key% tokens while it fills Sections, so [Strings] may come after the lines that
 * use it.
 */
using System.Text;
using Installer.Core.Models.InfFileApiModels.Directives;

namespace Installer.Core.Services.Readers.InfFilesReader.InfFileHelpers;

/// <summary>
/// The sections of a read INF file, found by name regardless of case. Comments, blank lines and line continuations
/// are dropped, quotes removed and %strings% resolved from [Strings]; a file that cannot be read throws.
/// </summary>
public class InfFileInfoSet
{
    /// <summary>
    /// Lines of this section keep their whole value as one unquoted field, so commas inside a
    /// string are not split.
    /// </summary>
    private const string StringsSectionName = "Strings";

    public InfFileInfoSet(string infFilePath)
    {
        InfFilePath = infFilePath;
        var rawLines = new List<(string Section, string Key, List<string> Values)>();
        // Lines before the first [header] have no section and are dropped; pending holds a line
        // that ends in a backslash until the next line is read.
        string section = null, pending = string.Empty;
        foreach (var physicalLine in File.ReadAllLines(infFilePath))
        {
            // A ';' inside quotes is text rather than a comment: Desc = "a;b" keeps a;b.
            int comment = IndexOutsideQuotes(physicalLine, ';');
            // The comment is cut before the backslash test, so A = x, \ ; note followed by y joins
            // to A = x, y, whose fields are x and y.
            var line = (pending + (comment < 0 ? physicalLine : physicalLine[..comment])).Trim();
            pending = string.Empty;
            if (line.EndsWith('\\'))
            {
                pending = line[..^1];
                continue;
            }

            if (line.StartsWith('['))
            {
                // Text after the first ']' is ignored, and a header without ']' takes the rest of
                // the line as its name.
                section = line[1..].Split(']')[0].Trim();
            }
            else if (line.Length > 0 && section is not null)
            {
                // With no '=' outside quotes, equals is -1, so the whole line becomes the value
                // and the key is empty: the line file.sys gives key "" and the field file.sys.
                int equals = IndexOutsideQuotes(line, '=');
                var value = line[(equals + 1)..];
                var values = string.IsNullOrWhiteSpace(value) ? new List<string>()
                    : section.Equals(StringsSectionName, StringComparison.OrdinalIgnoreCase) ? [Unquote(value)]
                    : SplitFields(value);
                rawLines.Add((section, equals < 0 ? string.Empty : Unquote(line[..equals]), values));
            }
        }

        // A key repeated in [Strings] keeps its first value. These values are resolved against an
        // empty table, so only %% becomes % and references between strings stay as written.
        var strings = rawLines.Where(l => l.Section.Equals(StringsSectionName, StringComparison.OrdinalIgnoreCase) && l.Values.Count > 0)
                              .GroupBy(l => l.Key, StringComparer.OrdinalIgnoreCase)
                              .ToDictionary(g => g.Key, g => Resolve(g.First().Values[0], new Dictionary<string, string>()), StringComparer.OrdinalIgnoreCase);
        // Sections are created only from lines, so a header with no lines is absent and GetSection
        // returns null for it; repeated headers merge into one section.
        foreach (var (sectionName, key, values) in rawLines)
        {
            if (!Sections.TryGetValue(sectionName, out var sectionBase))
            {
                Sections[sectionName] = sectionBase = new SectionBase(sectionName);
            }

            sectionBase.Lines.Add(new DirectiveBase(sectionName, Resolve(key, strings), values.Select(v => Resolve(v, strings)).ToList()));
        }
    }

    public string InfFilePath { get; }

    public IDictionary<string, SectionBase> Sections { get; } = new Dictionary<string, SectionBase>(StringComparer.OrdinalIgnoreCase);

    public SectionBase GetSection(string name) => Sections.TryGetValue(name, out var section) ? section : null;

    /// <summary>
    /// The quote state flips on every '"', so a doubled "" inside quotes leaves the state quoted.
    /// </summary>
    private static int IndexOutsideQuotes(string text, char character, int startIndex = 0)
    {
        bool quoted = false;
        for (int i = startIndex; i < text.Length; i++)
        {
            if (text[i] == '"')
            {
                quoted = !quoted;
            }
            else if (text[i] == character && !quoted)
            {
                return i;
            }
        }

        return -1;
    }

    private static List<string> SplitFields(string text)
    {
        var fields = new List<string>();
        // The loop runs while start <= Length, so a trailing comma adds an empty field: a,b, gives
        // a, b and "".
        for (int start = 0, comma; start <= text.Length; start = comma + 1)
        {
            comma = IndexOutsideQuotes(text, ',', start);
            comma = comma < 0 ? text.Length : comma;
            fields.Add(Unquote(text[start..comma]));
        }

        return fields;
    }

    // Removes the quotes of a field; "" inside quotes stands for one quote.
    private static string Unquote(string field)
    {
        // Text outside quotes is kept as well, so "a" b gives a b, and "say ""hi""" gives say
        // "hi".
        field = field.Trim();
        var sb = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < field.Length; i++)
        {
            if (field[i] != '"')
            {
                sb.Append(field[i]);
            }
            else if (quoted && i + 1 < field.Length && field[i + 1] == '"')
            {
                sb.Append('"');
                i++;
            }
            else
            {
                quoted = !quoted;
            }
        }

        return sb.ToString();
    }

    // Replaces each %key% by its string; %% stays a literal %, an unknown %key% stays as it is.
    private static string Resolve(string text, IDictionary<string, string> strings)
    {
        // With A mapped to x, %A%-%%-%B% gives x-%-%B%. A lone % with no closing % is copied as it
        // is, and a replacement is not scanned again.
        var sb = new StringBuilder();
        int i = 0;
        for (int end; i < text.Length; i = end + 1)
        {
            int start = text.IndexOf('%', i);
            end = start < 0 ? -1 : text.IndexOf('%', start + 1);
            if (end < 0)
            {
                break;
            }

            var key = text[(start + 1)..end];
            sb.Append(text, i, start - i).Append(key.Length == 0 ? "%" : strings.TryGetValue(key, out var value) ? value : $"%{key}%");
        }

        return sb.Append(text[i..]).ToString();
    }
}
