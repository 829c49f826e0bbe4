/*
 * Printify wraps each list element as " [x] " inside braces; for example [1,2] gives "{ [1]  [2]
 * }".
 */
using System.Collections.Generic;

namespace Game.Utils
{
  public static class ListExtensions
  {
    public static string Printify<T>(this List<T> list)
    {
      string result = "{";
      foreach (var element in list)
      {
        result += $" [{element}] ";
      }
      return result + "}";
    }
  }
}
