using System;

namespace Neurotec.Biometrics
{
   /// <summary>
   /// Template size options.
   /// </summary>
   [Serializable]
   public enum NfeTemplateSize : int
   {
      /// <summary>
      /// Templates are smaller, matching is faster, but discriminatory power is also lower.
      /// </summary>
      Small = 0x00000000,

      /// <summary>
      /// Templates are larger, but discriminatory power is also higher.
      /// </summary>
      Large = 0x00000100,
   }
}
