using System;

namespace Neurotec.Biometrics
{
   /// <summary>
   /// Template size options.
   /// Illumination patterns can take considerable part of a template (compression helps).
   /// </summary>
   [Serializable]
   public enum NleTemplateSize : int
   {
      /// <summary>
      /// Templates are smaller, compression is not performed.
      /// </summary>
      Small = 0x00000000,

      /// <summary>
      ///  Templates are medium size. Compression is performed to reduce illumination pattern size.
      ///  Larger templates have more discriminatory power, but are slower to match.
      /// </summary>
      Medium = 0x00000040,

      /// <summary>
      /// Templates are larger, compression is performed to reduce illumination pattern size.
      /// Larger templates have more discriminatory power, but are slower to match.
      /// </summary>
      Large = 0x00000080,
   }
}
