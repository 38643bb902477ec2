using System;

namespace Neurotec.Biometrics
{
   /// <summary>
   /// Reasons why iris extraction can fail.
   /// </summary>
   [Serializable]
   public enum NeeExtractionStatus : int
   {
      /// <summary>
      /// The template was created successfully.
      /// </summary>
      TemplateCreated = 1,

      /// <summary>
      /// The iris could not be segmented in the image.
      /// </summary>
      SegmentationFailed = 2,

      /// <summary>
      /// The iris image was not of good enough quality.
      /// </summary>
      QualityCheckFailed = 100,
   }
}
