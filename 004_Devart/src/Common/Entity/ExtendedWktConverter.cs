/*
 * Parses and builds Extended WKT strings of the form "SRID=<digits>;<wkt>" for the EWKT and
 * NetTopologySuite services. Every parse goes through ParseExtendedWkt. Its flags decide whether
 * the WKT part is returned, and whether a missing prefix is an error or falls back to a fixed
 * SRID. The public wrappers differ only in those flags and in the ProviderSettings default-SRID
 * values they pass, and BuildEwkt joins an SRID and WKT into the same form.
 */
using System;
using System.Globalization;
using System.Text;

namespace Devart.Common.Entity
{
  internal static class ExtendedWktConverter
  {
    private const string Srid = "SRID=";

    /// <summary>
    /// With the default-SRID setting on, the text only has to be non-null and non-empty. Otherwise
    /// it must start with a valid prefix or InvalidOperationException is thrown; the fixed SRID -1
    /// is never used here because a missing prefix is an error.
    /// </summary>
    public static int GetGeometryCoordinateSystemId(string wkt)
    {
      if (ProviderSettings.GetInstance().UseGeometryDefaultSrid())
      {
        CheckStringNotNull(wkt);
        return ProviderSettings.GetInstance().GetGeometryDefaultSrid();
      }
      else
      {
        int srid;
        string actualWkt;
        ParseExtendedWkt(wkt, out srid, out actualWkt, false, false, -1);

        return srid;
      }
    }

    public static int GetGeographyCoordinateSystemId(string wkt)
    {
      if (ProviderSettings.GetInstance().UseGeographyDefaultSrid())
      {
        CheckStringNotNull(wkt);
        return ProviderSettings.GetInstance().GetGeographyDefaultSrid();
      }
      else
      {
        int srid;
        string actualWkt;
        ParseExtendedWkt(wkt, out srid, out actualWkt, false, false, -1);

        return srid;
      }
    }

    /// <summary>
    /// forceSrid is true, so text without a prefix is returned unchanged. With a prefix, everything
    /// after the first ';' is returned.
    /// </summary>
    public static string ToWellKnownText(string extendedWkt)
    {
      int srid;
      string wkt;
      ParseExtendedWkt(extendedWkt, out srid, out wkt, true, true, -1);

      return wkt;
    }

    /// <summary>
    /// The settings flag decides the missing-prefix case: if it is on, the default SRID is used and
    /// the whole text becomes the WKT; if it is off, the call throws.
    /// </summary>
    public static void ParseGeometryEwkt(string extendedWkt, out int srid, out string wkt)
    {
      ParseExtendedWkt(extendedWkt, out srid, out wkt, true, ProviderSettings.GetInstance().UseGeometryDefaultSrid(), ProviderSettings.GetInstance().GetGeometryDefaultSrid());
    }

    public static void ParseGeographyEwkt(string extendedWkt, out int srid, out string wkt)
    {
      ParseExtendedWkt(extendedWkt, out srid, out wkt, true, ProviderSettings.GetInstance().UseGeographyDefaultSrid(), ProviderSettings.GetInstance().GetGeographyDefaultSrid());
    }

    /// <summary>
    /// includeWkt decides whether wkt is filled or set to null. forceSrid lets text without the
    /// prefix through, with srid set to fixedSrid.
    /// </summary>
    private static void ParseExtendedWkt(string extendedWkt, out int srid, out string wkt, bool includeWkt, bool forceSrid, int fixedSrid)
    {
      CheckStringNotNull(extendedWkt);

      // Guards the five-character Substring below. For example, "POINT" passes this length check
      // but then fails the prefix test.
      if (extendedWkt.Length < Srid.Length)
        throw CreateInvalidEwktException(extendedWkt);

      bool skipValidation = false;
      // The prefix test is case-insensitive, so "srid=5;..." is accepted.
      if (extendedWkt.Substring(0, 5).ToUpperInvariant() != Srid)
      {
        if (forceSrid)
          skipValidation = true;
        else
          throw CreateInvalidEwktException(extendedWkt);
      }

      // Stays -1 when the prefix is missing, so the WKT start computed below is 0 and the whole
      // string is taken.
      int index = -1;

      if (skipValidation)
      {
        srid = fixedSrid;
      }
      else
      {
        index = "SRID=".Length;
        StringBuilder sridStringBuilder = new StringBuilder(8);
        // Digits are collected up to the first ';'. A sign, a space or any other character throws,
        // so "SRID=-1;..." is invalid.
        for (; index < extendedWkt.Length; index++)
        {
          char c = extendedWkt[index];
          if (Char.IsDigit(c))
          {
            sridStringBuilder.Append(c);
          }
          else if (c == ';')
          {
            break;
          }
          else
          {
            throw CreateInvalidEwktException(extendedWkt);
          }
        }

        // Rejects "SRID=;POINT(1 2)". A digit run too long for Int32 makes Convert.ToInt32 throw
        // OverflowException.
        if (sridStringBuilder.Length == 0)
          throw CreateInvalidEwktException(extendedWkt);

        srid = Convert.ToInt32(sridStringBuilder.ToString());
      }


      if (includeWkt)
      {
        // Trace: "SRID=5;POINT(1 2)" stops at index 6, so the WKT starts at 7 and is "POINT(1 2)".
        // "SRID=5;" and "SRID=5" leave nothing after the SRID and give an empty string.
        int sridValueEndIndex = index + 1;
        wkt = (sridValueEndIndex < extendedWkt.Length) ? extendedWkt.Substring(sridValueEndIndex) : String.Empty;
      }
      else
      {
        wkt = null;
      }
    }

    internal static string BuildEwkt(int srid, string wkt)
    {
      return Srid + srid.ToString(CultureInfo.InvariantCulture) + ";" + wkt;
    }

    /// <summary>
    /// Null and empty are both rejected with InvalidOperationException.
    /// </summary>
    private static void CheckStringNotNull(string extendedWkt)
    {
      if (String.IsNullOrEmpty(extendedWkt))
        throw new InvalidOperationException("Null or empty Extended Well-Known Text (EWKT) value.");
    }

    private static Exception CreateInvalidEwktException(string extendedWkt)
    {
      return new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Invalid Extended Well-Known Text (EWKT) value '{0}'.", extendedWkt));
    }
  }
}
