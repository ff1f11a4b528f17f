/*
 * Formats the current local time with a settable format string. The clock and the culture come
 * from virtual properties, which a subclass can override to supply fixed values.
 */
using System;
using System.Globalization;

namespace Com.PeltaTia {
  [Serializable]
  public class Timestamper {
    private string timeStampFormat = string.Empty;

    public Timestamper() {

    }

    public Timestamper(string timeStampFormat) {
      this.timeStampFormat = timeStampFormat;
    }

    public string TimeStampFormat {
      get { return timeStampFormat; }
      set { timeStampFormat = value; }
    }

    protected virtual DateTime CurrentDateTime {
      get { return DateTime.Now; }
    }

    protected virtual CultureInfo CurrentCulture {
      get { return CultureInfo.CurrentCulture; }
    }

    public string TimeStamp {
      get {
        // With the empty default format, DateTime.ToString uses the general "G" pattern.
        return CurrentDateTime.ToString(TimeStampFormat, CurrentCulture);
      }
    }
  }
}
