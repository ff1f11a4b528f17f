/*
 * Records a new unique identifier, the local creation time and an image's dimensions, keeping only
 * those values. It formats them as a three-line description such as 800x600, then the time, then
 * the date.
 */
using System;
using System.Drawing;

namespace Com.PeltaTia {
  public class ImageInfo {
    private string guid;
    private DateTime creationDate;
    private int width;
    private int height;

    public ImageInfo(Image image) {
      guid = System.Guid.NewGuid().ToString();
      creationDate = DateTime.Now;
      width = image.Width;
      height = image.Height;
    }

    public string Guid {
      get {
        return this.guid;
      }
    }

    public string Info {
      get {
        return width + "x" + height + " \r\n" + 
          creationDate.ToLongTimeString() + " \r\n" + 
          creationDate.ToShortDateString();
      }
    }
  }
}
