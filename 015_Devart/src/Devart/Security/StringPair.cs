/*
 * Pairs two strings into a value whose equality, hashing and display text all tolerate either part
 * being null.
 */
namespace Devart.Security
{
  internal struct StringPair
  {
    public string FirstPart;
    public string SecondPart;
    public StringPair(string firstPart, string secondPart)
    {
      FirstPart = firstPart;
      SecondPart = secondPart;
    }

    public override bool Equals(object obj)
    {
      // If obj is null or of another type, the unboxing cast throws, and the catch turns that into
      // false.
      try
      {
        StringPair other = (StringPair)obj;
        return other.FirstPart == FirstPart && other.SecondPart == SecondPart;
      }
      catch
      {
        return false;
      }
    }

    public override int GetHashCode()
    {
      if (FirstPart == null && SecondPart == null)
      {
        return 0;
      }
      else if (FirstPart == null)
      {
        return SecondPart.GetHashCode();
      }
      else if (SecondPart == null)
      {
        return FirstPart.GetHashCode();
      }
      else
      {
        // XOR ignores order, so ("a","b") and ("b","a") get the same hash, and equal parts such as
        // ("x","x") hash to 0.
        return SecondPart.GetHashCode() ^ FirstPart.GetHashCode();
      }
    }

    public override string ToString()
    {
      if (FirstPart == null && SecondPart == null)
      {
        return "N/A: N/A";
      }
      else if (FirstPart == null)
      {
        return "N/A: " + SecondPart;
      }
      else if (SecondPart == null)
      {
        return FirstPart + ": N/A";
      }
      else
      {
        return FirstPart + ": " + SecondPart;
      }
    }
  }
}
