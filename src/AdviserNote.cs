/*
 * Holds one adviser entry: a title, its full text and whether it is a section header. It also
 * builds a one-line preview of the text, which is cached after the first non-empty result.
 */
using System;

public class AdviserNote
{
    private const int PREVIEW_CHAR_LENGTH = 100;

    public bool IsHeader = false;
    public string Title = "";
    public string FullText = "";
    private string _workingFullTextPreview = "";

    public AdviserNote(bool IsHeader, string Title, string FullText)
    {
        this.IsHeader = IsHeader;
        this.Title = Title;
        this.FullText = FullText;
    }

    public string GetFullTextPreview()
    {
        if (this._workingFullTextPreview != "")
            return this._workingFullTextPreview;
        else
        {
            // Each newline becomes four spaces and each carriage return is removed. A result of
            // exactly 100 characters is cut to 100 and gets "..." appended, since only lengths
            // under 100 are kept whole.
            string full = this.FullText.Replace("\n", "    ").Replace("\r", "");
            if (full.Length < PREVIEW_CHAR_LENGTH)
                this._workingFullTextPreview = full;
            else
                this._workingFullTextPreview = full.Substring(0, PREVIEW_CHAR_LENGTH) + "...";
            return this._workingFullTextPreview;
        }
    }
}
