using Neurotec.Images;
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
   public sealed class NFExtractor : NObject
   {
      #region Native Type

      public static readonly NNativeType NativeType = new NNativeType(NFExtractorTypeOf());

      [DllImport("NExtractors", EntryPoint = "NFExtractorTypeOf")]
      private static extern IntPtr NFExtractorTypeOf();

      #endregion

      [DllImport("NExtractors", EntryPoint = "NfeCreate")]
      private static extern int NfeCreate(out IntPtr extractor);

      [DllImport("NExtractors", EntryPoint = "NfeExtract")]
      private static extern int NfeExtract(IntPtr extractor, IntPtr image, NFPosition position, NFImpressionType impressionType, out NfeExtractionStatus extractionStatus, out IntPtr hRecord);

      private static IntPtr Create()
      {
         #region Allocation

         IntPtr extractor;
         int result = NfeCreate(out extractor);
         NResult.Check(result);
         return extractor;

         #endregion
      }

      private NFExtractor(IntPtr handle, bool claimHandle)
         : base(handle, NativeType, claimHandle)
      {
      }

      public NFExtractor()
         : this(Create(), true)
      {
      }

      public NFRecord Extract(NGrayscaleImage image, NFPosition position, NFImpressionType impressionType, out NfeExtractionStatus extractionStatus)
      {
         if (image == null) throw new ArgumentNullException("image");

         IntPtr hRecord;
         int result = NfeExtract(Handle, image.Handle, position, impressionType, out extractionStatus, out hRecord);
         GC.KeepAlive(this);
         GC.KeepAlive(image);
         NResult.Check(result);
         try
         {
            return hRecord == IntPtr.Zero ? null : NFRecord.FromHandle(hRecord);
         }
         catch
         {
            NObject.Free(hRecord);
            throw;
         }
      }
   }
}
