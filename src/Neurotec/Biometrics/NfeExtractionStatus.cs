using System;

namespace Neurotec.Biometrics
{
   /// <summary>
   /// Reasons why extraction can fail.
   /// </summary>
   [Serializable]
   public enum NfeExtractionStatus : int
   {
      /// <summary>
      /// The template was created successfully.
      /// </summary>
      TemplateCreated = 1,
      ObjectNotFound = 2,

      /// <summary>
      /// The fingerprint does not have enough minutiae points.
      /// </summary>
      TooFewMinutiae = 90,

      /// <summary>
      /// Fingerprint was found, but was not of good enough quality.
      /// </summary>
      QualityCheckFailed = 100,

      /// <summary>
      /// Several minutiae points match too closely.
      /// </summary>
      MatchingFailed = 200,
   }
}
