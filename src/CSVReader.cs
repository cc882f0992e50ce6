using System.Collections.Generic;
using UnityEngine;

public class CSVReader
{
    // Use this for initialization
    public CSVReader()
    {

    }

    /// <summary>
    /// Returns every line except the first, which is treated as a header. Fields are not trimmed,
    /// and quotes are not handled.
    /// </summary>
    public static List<List<string>> SplitCsvGrid(string csvText, char separator)
    {
        string[] lines = csvText.Split("\n"[0]);

        // finds the max width of row
        int maxWidth = 0;
        // maxWidth is computed here, but it has no effect on the result.
        for (int i = 0; i < lines.Length; i++)
        {
            string[] row = SplitCsvLine(lines[i], separator);
            maxWidth = Mathf.Max(maxWidth, row.Length);
        }

        // creates new 2D string grid to output to
        List<List<string>> output = new List<List<string>>();
        for (int y = 1; y < lines.Length; y++)
        {
            
            // A trailing newline produces one last row containing a single empty field.
            List<string> lineSplit = new List<string>(SplitCsvLine(lines[y], separator));
            output.Add(lineSplit);
        }
        return output;
    }

    // splits a CSV row 
    public static string[] SplitCsvLine(string line, char separator)
    {
        // A plain split, so a quoted field with a separator inside it is still split.
        string[] line_split = line.Split(separator);
        return line_split;
    }
}
