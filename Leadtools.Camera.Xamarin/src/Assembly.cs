using System.Diagnostics.CodeAnalysis;

namespace Leadtools.Camera.Xamarin
{
   /// <summary>Represents a static class that references the Camera.Xamarin assembly.</summary>
   public static class Assembly
   {
      /// <summary>Makes a specific reference to the Camera.Xamarin assembly.</summary>
      [SuppressMessage("Microsoft.Design", "CA1030")]
      public static void Use()
      {
      }
   }
}
