/*
 * Holds one clipboard entry as a format name plus raw content, and builds a short display preview
 * from the content's string form when constructed or when ResetPreview is called. The preview
 * skips leading whitespace, swaps angle brackets and truncates to the shared static maximum,
 * except for bitmaps. Equals treats the three text formats as interchangeable and then compares
 * content.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Com.PeltaTia {
  [Serializable]
  public class ClipboardManagerItem { // immutable

    private const string threeDots = "...";
    public const string NonVisible = "nOn-ViSiBlE";

    private static int maxPreviewLength = 23;
    /// <summary>
    /// Field initializers run before the constructor body, so this is already 3 when the
    /// constructor builds the preview.
    /// </summary>
    private int threeDotsLength = threeDots.Length;

    private string format;
    private object content;
    private string meta;
    private string preview;
    private string alias;

    public ClipboardManagerItem(string dataFormat, object dataContent) {
      this.format = dataFormat;
      this.content = dataContent;
      this.preview = CreatePreviewFromContent();
    }

    public ClipboardManagerItem(string dataFormat, object dataContent,
                                string dataMeta) : this(dataFormat, dataContent) {
      this.meta = dataMeta;
    }

    public ClipboardManagerItem(string dataFormat, object dataContent,
        string dataMeta, string dataAlias) : this(dataFormat, dataContent) {
      this.meta = dataMeta;
      this.alias = dataAlias;
    }

    /// <summary>
    /// Changing this affects only previews built afterwards; existing items keep theirs until
    /// ResetPreview is called.
    /// </summary>
    public static int MaxPreviewLenght {
      get { return maxPreviewLength; }
      set { maxPreviewLength = value; }
    }

    public string Format {
      get { return this.format; }
    }

    public string Content {
      get {
        if (content == null) return string.Empty;
        return content.ToString();
      }
    }

    public string Meta {
      get { return this.meta; }
    }

    public string Preview {
      get { return this.preview; }
    }

    public string Alias {
      get { return this.alias; }
    }

    private string CreatePreviewFromContent() {
      string cnt = this.Content;

      if (cnt.Length == 0) { // Nothing in the clipboard
        return NonVisible;
      }

      // Removes leading whitespace only, so "  hi " becomes "hi ". Content that is all whitespace
      // ends up empty and falls through to NonVisible below.
      if (Char.IsWhiteSpace(cnt[0])) { // Trim only at the beginning of string
        do {
          cnt = cnt.Remove(0, 1);
        } while (cnt.Length > 0 && Char.IsWhiteSpace(cnt[0]));
      }

      if (cnt.Length == 0) {
        return NonVisible; // Nothing in the clipboard
      }


      if (cnt.Contains("<") || cnt.Contains(">")) { // Substitute XML, HTML tags
        char[] characterArray = cnt.ToCharArray();
        for (int index = 0; index < characterArray.Length; index++) {
          if (characterArray[index] == '<') characterArray[index] = '‹';
          if (characterArray[index] == '>') characterArray[index] = '›';
        }
        cnt = new string(characterArray);
      }

      if (cnt.Contains("&nbsp")) { // Can be buggy in some applications
        cnt = cnt.Replace("&nbsp", "& nbsp"); // Visible error if it stays
      }

      // Bitmaps return here, before truncation, so their preview may exceed the maximum length.
      if (format == DataFormats.Bitmap) { // Images have special preview, trim is not needed.
        return cnt;
      }

      // With the default 23, a 30-character string keeps its first 20 characters plus "...",
      // giving exactly 23.
      if (cnt.Length > maxPreviewLength) { // Trim
        cnt = cnt.Substring(0, maxPreviewLength - threeDotsLength) + threeDots;
      }
      return cnt;
    }

    public void ResetPreview() { // I know it is uncool, but it's functional
      this.preview = CreatePreviewFromContent();
    }

    public override string ToString() {
      return Preview;
    }

    public override bool Equals(object obj) {
      // An item with a null or empty format never equals anything, not even itself.
      if (obj == null || this.GetType() != obj.GetType()
         || string.IsNullOrEmpty(this.format)) return false;
      try {
        ClipboardManagerItem cmi = (ClipboardManagerItem)obj;

        // The text formats count as one; any other format must match exactly.
        if (((cmi.format != DataFormats.Text)   // Different string
           && (cmi.format != DataFormats.UnicodeText)
           && (cmi.format != DataFormats.OemText)
           || (this.format != DataFormats.Text)
           && (this.format != DataFormats.UnicodeText)
           && (this.format != DataFormats.OemText))
           && (cmi.format != this.format)) { // different types

          return false;
        }

        // Content compares the ToString forms, so null content and an empty string both read as
        // empty here.
        if (cmi.Content != this.Content) { // string comparison is quickest way
          return false;
        }

        if (cmi.Content == this.Content
              && cmi.format == DataFormats.Bitmap) {
          return true;
        }

        // Reached only when the string forms match. The raw objects decide, so Text "abc" against
        // UnicodeText "abc" ends here as true.
        return object.Equals(cmi.content, this.content);
      } catch (Exception) {
        return false;
      }
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// Both shared instances have empty content, so their preview is NonVisible.
    /// </summary>
    public static ClipboardManagerItem Empty = new ClipboardManagerItem("EmptyText", string.Empty);
    public static ClipboardManagerItem NotSupported = new ClipboardManagerItem("NotSupported", string.Empty);
  }
}
