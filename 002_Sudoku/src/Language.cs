/*
 * Parses one INI-style language file into named sections, each holding a flat list of alternating
 * key and value strings. Sections and the section pair lists are parallel, so an index from one
 * also works for the other. Text that is not a key=value line is stored under the key "$Text", and
 * a "$File" key pulls in a whole file the same way. Name comes from the Name key of the [Language]
 * section.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

public class Language
{
    private string path;
    private string name;
    private ArrayList sectionNames = new ArrayList();
    private ArrayList sectionPairs = new ArrayList();

    public Language(string path)
    {
        this.path = path;

        Update();
    }

    public string Name { 
        get {
            return name;
        }
    }

    public ArrayList Sections {
        get { 
            return sectionNames;
        }
    }

    public ArrayList GetPairs(int index)
    {
        return (ArrayList)sectionPairs[index];
    }

    public ArrayList GetPairs(string section)
    {
        // An unknown section gives index -1, which the ArrayList indexer rejects with an
        // exception.
        return GetPairs(sectionNames.IndexOf(section));
    }

    public void Update()
    {
        StringBuilder moreTextSB = null;
        ArrayList pairs = null;
        ArrayList linesLst = FileService.ReadLines(path);
        string sectionName = null;

        sectionNames.Clear();
        sectionPairs.Clear();

        for (int ln = 0; ln < linesLst.Count; ln++)
        {
            string line = (string)linesLst[ln];
            line = line.TrimEnd();

            char ch = (line.Length > 0) ? line[0] : ' ';

            if (ch == ';') continue;

            if (ch == '[')
            { // new section;
                int bracketIndex;

                // A '[' line with no ']' after the first character is not a header and falls
                // through as ordinary text.
                if ((bracketIndex = line.IndexOf(']')) > 0)
                {
                    // Free text gathered for the previous section is stored before switching
                    // sections.
                    AddWholeText(moreTextSB, pairs);

                    // An empty name such as "[]" clears pairs, so every line up to the next valid
                    // header is dropped.
                    if ((sectionName = line.Substring(1, bracketIndex - 1)).Length > 0)
                    {
                        sectionNames.Add(sectionName);
                        sectionPairs.Add(pairs = new ArrayList());
                    }
                    else
                    {
                        pairs = null;
                        sectionName = null;
                    }

                    moreTextSB = null;
                    continue;
                }
            }

            // Once a free-text block has begun, every later line is appended after a newline,
            // blank lines and '=' lines included; only ';' lines are skipped and a section header
            // ends the block.
            if (moreTextSB != null)
            {
                moreTextSB.Append("\n");
                moreTextSB.Append(line.Trim());
                continue;
            }

            if (line == "") continue; // empty line;

            // A ';' at position 0 was handled above, so a later ';' cuts off an inline comment.
            int pos = line.IndexOf(';');

            string text = (pos > 0) ? line.Substring(0, pos) : line;

            if (pairs == null) continue;

            pos = text.IndexOf('=');
            // A missing '=' or one at position 0 makes the line the start of a free-text block.
            if (pos > 0)
            {
                string key = text.Substring(0, pos).Trim();
                string val = text.Substring(pos + 1).Trim();

                if (key != "" && val != "")
                {
                    if (key == "$File")
                    {
                        AddWholeFile(val, pairs);
                    }
                    else
                    {
                        pairs.Add(key);
                        // A literal backslash-n in a value becomes a real newline.
                        pairs.Add(val.Replace("\\n", "\n"));
                    }
                }

                if (sectionName == "Language" && key == "Name")
                {
                    name = val;
                }

                continue;
            }

            // The whole trimmed line is kept, inline comment included. Example: "[Menu]", "Open =
            // &Open", "Line one", "line two" gives Menu pairs "Open", "&Open", "$Text", "Line
            // one\nline two".
            moreTextSB = new StringBuilder(line.Trim()); // more text;
        }

        AddWholeText(moreTextSB, pairs);
    }

    private void AddWholeFile(string fileName, ArrayList pairs)
    {
        StreamReader fr = null;

        try
        {
            // The file is resolved beside the language file; "$File = help.txt" in "lang/en.txt"
            // reads "lang/help.txt". Any read error is swallowed and adds nothing.
            string path = Path.Combine(Path.GetDirectoryName(this.path), fileName);
            fr = new StreamReader(path);
            AddWholeText(fr.ReadToEnd(), pairs);
        }
        catch
        {            
        }

        if (fr != null)
        {
            fr.Close();
        }
    }

    private void AddWholeText(StringBuilder text, ArrayList pairs)
    {
        if (text != null)
        {
            AddWholeText(text.ToString(), pairs);
        }
    }

    private void AddWholeText(string text, ArrayList pairs)
    {
        if (text != null && text.Length > 0 && pairs != null)
        {
            pairs.Add("$Text");
            pairs.Add(text);
        }
    }
}
