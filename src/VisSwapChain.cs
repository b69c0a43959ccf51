using System;
using Microsoft.DirectX.Direct3D;

namespace VisControls
{
	/// <summary>
	/// SwapChain wrapper &amp; is used:
	/// [] Begin()
	/// [] DrawObject
	/// [] End()
	/// [] Present()
	/// </summary>
	public class VisSwapChain : IDisposable
	{
		//SwapChain
		public SwapChain SwapChain
		{
			get {return mChain;}
		}
		//Paremeter specije SwapChain - Height, Width, Multisample
		public PresentParameters PresentParam
		{
			get {return mPP;}
		}
		/**
		 * Creating SwapChain
		 * @param device  Direct3D device
		 * @param pp      Presentation parametrs
		 */
		public VisSwapChain(Device device, PresentParameters pp)
		{
			mDevice = device;
			mChain = new SwapChain(mDevice, pp);
			Reset(pp);
		}

		public void Dispose()
		{
			if (mDS != null)
			{
				mDS.Dispose();
				mDS = null;
			}
			if (mDSRestore != null)
			{
				mDSRestore.Dispose();
				mDSRestore = null;
			}
			if (mRTRestore != null)
			{
				mRTRestore.Dispose();
				mRTRestore = null;
			}
			if (mChain != null)
			{
				mChain.Dispose();
				mChain = null;
			}
		}

		/**
		 * Сброс SwapChain.
		 * @param pp      Presentation parametrs
		 */
		public void Reset(PresentParameters pp)
		{
			mPP = pp;
			if (mDS != null)
			{
				mDS.Dispose();
				mDS = null;
			}
			if (mPP.EnableAutoDepthStencil == true)
			{
				mDS = mDevice.CreateDepthStencilSurface(mPP.BackBufferWidth,mPP.BackBufferHeight,mPP.AutoDepthStencilFormat,mPP.MultiSample,mPP.MultiSampleQuality,false);
			}
			if (mChain != null)
			{
				mChain.Dispose();
				mChain = null;
			}
			// With a zero width or height no chain is made and mChain stays null, so Begin and
			// Present need a size first.
			if (mPP.BackBufferWidth > 0 && mPP.BackBufferHeight > 0)
			{
				mChain = new SwapChain(mDevice, mPP);
			}
		}

		/**
		 * Вызывать перед рендерингом в SwapChain
		 */
		public void Begin()
		{
			//Save old Surfaces
			mRTRestore = mDevice.GetRenderTarget(0);
			try {mDSRestore = mDevice.DepthStencilSurface;}
			catch {}
		
			//Set new Surfaces
			Surface tmp = mChain.GetBackBuffer(0, BackBufferType.Mono);
			mDevice.SetRenderTarget(0, tmp);
			// Disposing the local reference after binding is allowed because the device holds its
			// own reference.
			tmp.Dispose();

			mDevice.DepthStencilSurface = mDS;
		}

		/**
		 * Вызывать после рендеринга в SwapChain
		 */
		public void End()
		{
			// Must run after Begin and before Present of the main device, or later drawing keeps
			// going to this chain.
			mDevice.SetRenderTarget(0, mRTRestore);
			if (mRTRestore != null)
			{
				mRTRestore.ReleaseGraphics();
				mRTRestore.Dispose();
				mRTRestore = null;
			}
			mDevice.DepthStencilSurface = mDSRestore;
			if (mDSRestore != null)
			{
				mDSRestore.Dispose();
				mDSRestore = null;
			}
		}

		/**
		 * Показывает содержимое DeviceBuffer
		 */
		public void Present()
		{
			mChain.Present();
		}


		private Device mDevice;
		private PresentParameters mPP;
		private SwapChain mChain;
		private Surface mRTRestore;
		private Surface mDSRestore;
		private Surface mDS;
	}
}
