using System;

namespace Neurotec.Biometrics
{
   /// <summary>
   /// Image type specifier.
   /// </summary>
   [Serializable]
   public enum NfeReturnedImage : int
   {
      /// <summary>
      /// Return no image.
      /// </summary>
      None = 0x00000000,

      /// <summary>
      /// Return image of extracted binarized fingerprint.
      /// </summary>
      Binarized = 0x00000001,

      /// <summary>
      /// Return image of skeletonized fingerprint.
      /// </summary>
      Skeletonized = 0x00000002,
   }
}
