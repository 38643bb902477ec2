/*
 * Wraps a native face extractor. Each operation passes the extractor's handle, plus image or
 * template handles, to an imported function and sends the returned code through NResult.Check. Any
 * template handle that comes back is wrapped in an NLTemplate, and a zero handle yields null.
 * Faces can be processed in stages: DetectFace or DetectFaces finds faces, DetectFacialFeatures
 * turns one face into detection details, and ExtractUsingDetails builds a template from those
 * details. Extract does all of this in one call, and ExtractStart and ExtractNext feed frames one
 * call at a time. Settings are native parameters addressed by the ushort ids declared first.
 */
using Neurotec.Images;
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
   public sealed class NLExtractor : NObject
   {
      #region Parameters

      /// <summary>
      /// These ids are what the properties at the end pass to GetParameter and SetParameter, so
      /// changing a value changes which native setting a property reads and writes.
      /// </summary>
      public const ushort ParameterMinIod = 10101;

      public const ushort ParameterMaxIod = 10102;

      public const ushort ParameterFaceConfidenceThreshold = 10103;

      public const ushort ParameterFavorLargestFace = 10104;

      public const ushort ParameterMaxRollAngleDeviation = 10105;

      public const ushort ParameterFaceQualityThreshold = 10350;

      public const ushort ParameterTemplateSize = 10360;

      public const ushort ParameterUseLivenessCheck = 10402;

      public const ushort ParameterLivenessThreshold = 10403;

      public const ushort ParameterMaxRecordsPerTemplate = 10408;
      #endregion
      #region Native Type

      /// <summary>
      /// Built once, when the type is initialized, from the native type handle; the private
      /// constructor and the obsolete static parameter helpers go through it.
      /// </summary>
      public static readonly NNativeType NativeType = new NNativeType(NLExtractorTypeOf());

      /// <summary>
      /// Unlike NleCompress, this takes no extractor handle, which is why the size-taking Compress
      /// overload can be static.
      /// </summary>
      [DllImport("NExtractors", EntryPoint = "NleCompressEx")]
      private static extern int NleCompressEx(IntPtr hSrcTemplate, NleTemplateSize dstTemplateSize, out IntPtr hDstTemplate);

      [DllImport("NExtractors", EntryPoint = "NLExtractorTypeOf")]
      private static extern IntPtr NLExtractorTypeOf();

      #endregion

      [DllImport("NExtractors", EntryPoint = "NleCreate")]
      private static extern int NleCreate(out IntPtr extractor);

      [DllImport("NExtractors", EntryPoint = "NleDetectFaces")]
      private static extern int NleDetectFaces(IntPtr extractor, IntPtr image, out int faceCount, out IntPtr faces);

      /// <summary>
      /// The result code goes through NResult.Check before the handle is returned, so the public
      /// constructor only proceeds with a handle whose creation call was checked.
      /// </summary>
      private static IntPtr Create()
      {
         #region Allocation

         IntPtr extractor;
         int result = NleCreate(out extractor);
         NResult.Check(result);
         return extractor;

         #endregion
      }

      [DllImport("NExtractors", EntryPoint = "NleDetectFace")]
      private static extern int NleDetectFace(IntPtr extractor, IntPtr image, out bool detected, out NleFace face);

      [DllImport("NExtractors", EntryPoint = "NleDetectFacialFeatures")]
      private static extern int NleDetectFacialFeatures(IntPtr extractor, IntPtr image, [In]ref NleFace face, out NleDetectionDetails detectionDetails);

      [DllImport("NExtractors", EntryPoint = "NleExtract")]
      private static extern int NleExtract(IntPtr extractor, IntPtr image, out NleDetectionDetails detectionDetails, out NleExtractionStatus status, out IntPtr hTemplate);

      [DllImport("NExtractors", EntryPoint = "NleExtractStart")]
      private static extern int NleExtractStart(IntPtr extractor, int durationInFrames);

      [DllImport("NExtractors", EntryPoint = "NleExtractNextEx")]
      private static extern int NleExtractNextEx(IntPtr extractor, IntPtr image, out NleDetectionDetails detectionDetails, out int baseFrameIndex, out IntPtr hTemplate, out NleExtractionStatus status);

      [DllImport("NExtractors", EntryPoint = "NleExtractUsingDetails")]
      private static extern int NleExtractUsingDetails(IntPtr extractor, IntPtr image, [In]ref NleDetectionDetails detectionDetails, out NleExtractionStatus status, out IntPtr hTemplate);

      [DllImport("NExtractors", EntryPoint = "NleCompress")]
      private static extern int NleCompress(IntPtr extractor, IntPtr hSrcTemplate, out IntPtr hDstTemplate);

      [DllImport("NExtractors", EntryPoint = "NleGeneralizeEx")]
      private static extern int NleGeneralizeEx(IntPtr extractor, int templateCount, [In] IntPtr[] arHTemplates, out NleExtractionStatus status, out int baseTemplateIndex, out IntPtr hTemplate);

      public static NLExtractor FromHandle(IntPtr handle)
      {
         // Defaults ownsHandle to true, so the returned wrapper claims the handle.
         return FromHandle(handle, true);
      }

      public static NLExtractor FromHandle(IntPtr handle, bool ownsHandle)
      {
         // The object is always built without claiming the handle, and ownership is taken
         // afterwards only when ownsHandle is true.
         NLExtractor extractor = new NLExtractor(handle, false);
         if (ownsHandle)
         {
            extractor.ClaimHandle();
         }

         return extractor;
      }

      [Obsolete("Use NativeType.GetParameter instead.")]
      public static object GetStaticParameter(ushort parameterId)
      {
         return NativeType.GetParameter(null, 0, parameterId);
      }

      [Obsolete("Use NativeType.SetParameter instead.")]
      public static void SetStaticParameter(ushort parameterId, object value)
      {
         NativeType.SetParameter(null, 0, parameterId, value);
      }

      public static NLTemplate Compress(NLTemplate template, NleTemplateSize compressedTemplateSize)
      {
         if (template == null) throw new ArgumentNullException("template");

         IntPtr hTemp;
         // The raw handle is all native code sees, so the KeepAlive after the call stops the
         // template from being collected or finalized while the call is still using it.
         int result = NleCompressEx(template.Handle, compressedTemplateSize, out hTemp);
         GC.KeepAlive(template);
         // The code is checked before anything is wrapped, so a failing call never produces a
         // template object.
         NResult.Check(result);
         try
         {
            return hTemp == IntPtr.Zero ? null : NLTemplate.FromHandle(hTemp);
         }
         catch
         {
            // If wrapping throws, the native template would have no owner, so it is freed here
            // before the exception is rethrown.
            NObject.Free(hTemp);
            throw;
         }
      }

      private NLExtractor(IntPtr handle, bool claimHandle)
         : base(handle, NativeType, claimHandle)
      {
      }

      public NLExtractor()
         : this(Create(), true)
      {
      }

      public NleFace[] DetectFaces(NGrayscaleImage image)
      {
         if (image == null) throw new ArgumentNullException("image");

         int length;
         IntPtr faces;
         // The native call returns a count and a pointer to a native array of that many NleFace
         // structures.
         int result = NleDetectFaces(Handle, image.Handle, out length, out faces);
         GC.KeepAlive(this);
         GC.KeepAlive(image);
         NResult.Check(result);
         // Each face is copied into managed memory with a stride of Marshal.SizeOf(NleFace). For
         // example, 3 faces of 20 bytes at address A are read at A, A+20 and A+40. A count of 0
         // gives an empty array and skips the loop.
         NleFace[] res = new NleFace[length];
         IntPtr ptr = faces;
         for (int i = 0; i != length; i++)
         {
            res[i] = (NleFace)Marshal.PtrToStructure(ptr, typeof(NleFace));
            ptr = (IntPtr)(ptr.ToInt64() + Marshal.SizeOf(typeof(NleFace)));
         }

         // The native buffer is released after copying; the returned array holds independent
         // copies.
         NCore.Free(faces);
         return res;
      }

      public bool DetectFace(NGrayscaleImage image, out NleFace face)
      {
         if (image == null) throw new ArgumentNullException("image");

         bool detected;
         // The face is written straight into the caller's out parameter; only the detected flag
         // says whether it describes a real face.
         int result = NleDetectFace(Handle, image.Handle, out detected, out face);
         GC.KeepAlive(this);
         GC.KeepAlive(image);
         NResult.Check(result);
         return detected;
      }

      public NleDetectionDetails DetectFacialFeatures(NGrayscaleImage image, NleFace face)
      {
         if (image == null) throw new ArgumentNullException("image");

         NleDetectionDetails detectionDetails;
         // The face arrives by value and goes to native code by reference for reading only, so the
         // caller's copy is unaffected.
         int result = NleDetectFacialFeatures(Handle, image.Handle, ref face, out detectionDetails);
         GC.KeepAlive(this);
         GC.KeepAlive(image);
         NResult.Check(result);
         return detectionDetails;
      }

      public NLTemplate Extract(NGrayscaleImage image, out NleDetectionDetails detectionDetails, out NleExtractionStatus extractionStatus)
      {
         if (image == null) throw new ArgumentNullException("image");

         IntPtr hTemplate;
         // The details and status come from the same native call as the template. A zero template
         // handle returns null, and the status (an NleExtractionStatus value) is then the way to
         // learn why.
         int result = NleExtract(Handle, image.Handle, out detectionDetails, out extractionStatus, out hTemplate);
         GC.KeepAlive(this);
         GC.KeepAlive(image);
         NResult.Check(result);
         try
         {
            return hTemplate == IntPtr.Zero ? null : NLTemplate.FromHandle(hTemplate);
         }
         catch
         {
            NObject.Free(hTemplate);
            throw;
         }
      }

      public void ExtractStart(int durationInFrames)
      {
         // The frame count is passed through without validation here; the result code is the only
         // check.
         int result = NleExtractStart(Handle, durationInFrames);
         GC.KeepAlive(this);
         NResult.Check(result);
      }

      [Obsolete("Use ExtractNext(NGrayscaleImage, NleDetectionDetails, int, NLTemplate) instead")]
      public NleExtractionStatus ExtractNext(NGrayscaleImage image, out NleDetectionDetails detectionDetails, out NLTemplate template)
      {
         int frameIndex;
         // Discards the base frame index that the newer overload reports.
         return ExtractNext(image, out detectionDetails, out frameIndex, out template);
      }

      public NleExtractionStatus ExtractNext(NGrayscaleImage image, out NleDetectionDetails detectionDetails, out int baseFrameIndex, out NLTemplate template)
      {
         if (image == null) throw new ArgumentNullException("image");

         IntPtr hTemplate;
         NleExtractionStatus extractionStatus;
         // The native signature puts the template handle before the status, the reverse of the
         // order in this method's parameters.
         int result = NleExtractNextEx(Handle, image.Handle, out detectionDetails, out baseFrameIndex, out hTemplate, out extractionStatus);
         GC.KeepAlive(this);
         GC.KeepAlive(image);
         NResult.Check(result);
         try
         {
            // Assigned inside the try, so a failure while wrapping still frees the native handle
            // in the catch below.
            template = hTemplate == IntPtr.Zero ? null : NLTemplate.FromHandle(hTemplate);
            return extractionStatus;
         }
         catch
         {
            NObject.Free(hTemplate);
            throw;
         }
      }

      public NLTemplate ExtractUsingDetails(NGrayscaleImage image, NleDetectionDetails detectionDetails, out NleExtractionStatus extractionStatus)
      {
         if (image == null) throw new ArgumentNullException("image");

         IntPtr hTemplate;
         // The details struct is a local copy, so passing it by reference cannot alter the
         // caller's value.
         int result = NleExtractUsingDetails(Handle, image.Handle, ref detectionDetails, out extractionStatus, out hTemplate);
         GC.KeepAlive(this);
         GC.KeepAlive(image);
         NResult.Check(result);
         try
         {
            return hTemplate == IntPtr.Zero ? null : NLTemplate.FromHandle(hTemplate);
         }
         catch
         {
            NObject.Free(hTemplate);
            throw;
         }
      }

      [Obsolete("Use the Compress(NLTemplate, NleTemplateSize) instead.")]
      public NLTemplate Compress(NLTemplate template)
      {
         if (template == null) throw new ArgumentNullException("template");

         IntPtr hTemp;
         // Uses this extractor's handle and takes no size argument, unlike the static overload.
         int result = NleCompress(Handle, template.Handle, out hTemp);
         GC.KeepAlive(this);
         GC.KeepAlive(template);
         NResult.Check(result);
         try
         {
            return hTemp == IntPtr.Zero ? null : NLTemplate.FromHandle(hTemp);
         }
         catch
         {
            NObject.Free(hTemp);
            throw;
         }
      }

      [Obsolete("Use Generalize(NLTemplate[], NleExtractionStatus, int) instead.")]
      public NLTemplate Generalize(NLTemplate[] templates)
      {
         NleExtractionStatus extractionStatus;
         int baseTemplateIndex;
         // Discards both the status and the base template index.
         return Generalize(templates, out extractionStatus, out baseTemplateIndex);
      }

      public NLTemplate Generalize(NLTemplate[] templates, out NleExtractionStatus status, out int baseTemplateIndex)
      {
         // A null array is treated as empty, so the native call receives a count of 0.
         if (templates == null)
         {
            templates = new NLTemplate[0];
         }

         int count = templates.Length;
         IntPtr[] arHTemplates = new IntPtr[count];
         for (int i = 0; i != count; i++)
         {
            // A null element stops the method before any native call, so nothing needs releasing.
            if (templates[i] == null) throw new ArgumentException("One of templates elements is null", "templates");

            arHTemplates[i] = templates[i].Handle;
         }

         IntPtr hTemplate;
         int result = NleGeneralizeEx(Handle, count, arHTemplates, out status, out baseTemplateIndex, out hTemplate);
         GC.KeepAlive(this);
         // Every input template is kept alive until after the native call, because the handle
         // array holds only raw pointers that their wrappers would otherwise free.
         for (int i = 0; i != count; i++)
         {
            GC.KeepAlive(templates[i]);
         }

         NResult.Check(result);
         try
         {
            return hTemplate == IntPtr.Zero ? null : NLTemplate.FromHandle(hTemplate);
         }
         catch
         {
            NObject.Free(hTemplate);
            throw;
         }
      }

      #region Parameters

      public int MinIod
      {
         // Each getter unboxes the parameter to the property's type. Unboxing to a type other than
         // the one boxed throws InvalidCastException, so the cast must match what the parameter
         // returns.
         get { return (int)GetParameter(ParameterMinIod); }
         set { SetParameter(ParameterMinIod, value); }
      }

      public int MaxIod
      {
         get { return (int)GetParameter(ParameterMaxIod); }
         set { SetParameter(ParameterMaxIod, value); }
      }

      public double FaceConfidenceThreshold
      {
         get { return (double)GetParameter(ParameterFaceConfidenceThreshold); }
         set { SetParameter(ParameterFaceConfidenceThreshold, value); }
      }

      public bool FavorLargestFace
      {
         get { return (bool)GetParameter(ParameterFavorLargestFace); }
         set { SetParameter(ParameterFavorLargestFace, value); }
      }

      public short MaxRollAngleDeviation
      {
         get { return (short)GetParameter(ParameterMaxRollAngleDeviation); }
         set { SetParameter(ParameterMaxRollAngleDeviation, value); }
      }

      public byte FaceQualityThreshold
      {
         get { return (byte)GetParameter(ParameterFaceQualityThreshold); }
         set { SetParameter(ParameterFaceQualityThreshold, value); }
      }

      public NleTemplateSize TemplateSize
      {
         // The parameter is stored as an int and converted to the enum, so Medium is written as
         // 0x40 (64) and read back from 64.
         get { return (NleTemplateSize)(int)GetParameter(ParameterTemplateSize); }
         set { SetParameter(ParameterTemplateSize, (int)value); }
      }

      public double LivenessThreshold
      {
         get { return (double)GetParameter(ParameterLivenessThreshold); }
         set { SetParameter(ParameterLivenessThreshold, value); }
      }

      public bool UseLivenessCheck
      {
         get { return (bool)GetParameter(ParameterUseLivenessCheck); }
         set { SetParameter(ParameterUseLivenessCheck, value); }
      }

      public int MaxRecordsPerTemplate
      {
         get { return (int)GetParameter(ParameterMaxRecordsPerTemplate); }
         set { SetParameter(ParameterMaxRecordsPerTemplate, value); }
      }
      #endregion
   }
}
