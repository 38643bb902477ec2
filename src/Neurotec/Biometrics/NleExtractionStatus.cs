using System;

namespace Neurotec.Biometrics
{
   /// <summary>
   /// Reasons why extraction can fail.
   /// </summary>
   [Serializable]
   public enum NleExtractionStatus : int
   {
      /// <summary>
      /// No extraction was made or <see cref="NLExtractor.Extract"/> failed.
      /// </summary>
      None = 0x00000000,

      /// <summary>
      /// Template was successfully created.
      /// </summary>
      TemplateCreated = 1,

      /// <summary>
      /// Face was not found in the image.
      /// </summary>
      FaceNotDetected = 2,

      /// <summary>
      /// Eyes were not detected in the image.
      /// </summary>
      EyesNotDetected = 3,

      /// <summary>
      /// The face is too close to the border of input image. Face detection failed.
      /// </summary>
      FaceTooCloseToImageBorder = 4,

      /// <summary>
      /// Face was found in the image, but background mean grayscale is too bright or too dark.
      /// </summary>
      QualityCheckGrayscaleDensityFailed = 100,

      /// <summary>
      /// Face was found in the image, but the face illumination is too uneven.
      /// </summary>
      QualityCheckExposureFailed = 101,

      /// <summary>
      /// Face was found in the image, but the face is out of focus.
      /// </summary>
      QualityCheckSharpnessFailed = 102,

      /// <summary>
      /// Face was found in the image, but liveness check failed.
      /// </summary>
      LivenessCheckFailed = 200,

      /// <summary>
      /// Templates from different extractions could not be generalized.
      /// </summary>
      GeneralizationFailed = 300,
   }
}
