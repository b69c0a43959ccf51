using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Device = Microsoft.DirectX.Direct3D.Device;

namespace VisControls
{
    /// <summary>Offscreen render target</summary>
    public class OffscreenRT : IDisposable
    {
        /// <summary>
        /// Width and height in texels; both textures are recreated from these in CreateSurfaces and
        /// Restore.
        /// </summary>
        private int m_Xl;							//size of the RT
        private int m_Yl;
        private Format m_Format;				    //format of the RT, currently all surfaces must be created with the same format
        private Device m_Device;                    //D3D device
        private Texture m_OffscreenSurface;         //the surface that holds the actual picture of the RT in system memory
        private Texture m_GPUSurface;				//the surface that holds the picture on the GPU
        private Surface m_RTRestore;			    //current render target to restore after rendering
        private Surface m_DepthRestore;		        //depth-buffer to restore
        private GraphicsStream m_Data;		        //locked data of the offscreen surface
        /// <summary>
        /// When set, the system memory copy stays locked except briefly while it is copied to or
        /// from the GPU, and m_Data always points to it.
        /// </summary>
        private bool m_AutoLock; 					//lock automaticly after UpdateSurface
        private bool m_AutoRestore; 				//restore GPUSurface after invalidate
        private bool m_AutoUpdate;					//update offscreen surface after rendering


        ///<summary>Constructor</summary>
        ///<param name="device">Direct3D device</param>
        ///<param name="xl">Texture width</param>
        ///<param name="yl">Texture height</param>
        ///<param name="format">Texture format</param>
        ///<param name="autolock">Automaticly lock texture after update</param>
        ///<param name="autorestore">Automaticly restore after device invalidation</param>
        ///<param name="autoupdate">Automaticly update texture after after rendering</param>
        public OffscreenRT(Device device, int xl, int yl, Format format, bool autolock, bool autorestore, bool autoupdate)
        {
            m_Device = device;
            m_Xl = xl;
            m_Yl = yl;
            m_Format = format;
            m_AutoLock = autolock;
            m_AutoRestore = autorestore;
            m_AutoUpdate = autoupdate;
            CreateSurfaces();
            // The GPU texture lives in the default pool, so it has to be released on device loss
            // and recreated on reset; the system memory copy survives both.
            m_Device.DeviceReset += Restore;
            m_Device.DeviceLost += Invalidate;
        }

        ///<summary>Releases surfaces</summary>
        public void Dispose()
        {
            Unlock();
            m_Device.DeviceReset -= Restore;
            m_Device.DeviceLost -= Invalidate;
            if (m_OffscreenSurface != null) m_OffscreenSurface.Dispose();
            if (m_GPUSurface != null) m_GPUSurface.Dispose();
            if (m_RTRestore != null) m_RTRestore.Dispose();
            if (m_DepthRestore != null) m_DepthRestore.Dispose();
            GC.SuppressFinalize(this);
        }

        ///<summary>Invalidate texture</summary>
        private void Invalidate(object sender, EventArgs e)
        {
            // Default pool resources must be released before the device can be reset.
            m_GPUSurface.Dispose();
            m_GPUSurface = null;
            Console.WriteLine("Invalidate RT");
        }

        ///<summary>Restore texture</summary>
        private void Restore(object sender, EventArgs e)
        {
            m_GPUSurface = new Texture(m_Device, m_Xl, m_Yl, 1, Usage.RenderTarget, m_Format, Pool.Default);
            if (m_AutoRestore)
            {
                // Copies the system memory picture back, so the restored texture shows whatever
                // was last read back or written there.
                UpdateGPUSurface(); //simple way to restore it
            }
            Console.WriteLine("Restore RT");
        }

        ///<summary>Start rendering onto texture</summary>
        public void StartRender()
        {
            // The previous target and depth buffer are kept so EndRender can put them back;
            // StartRender and EndRender must be called in pairs.
            m_RTRestore = m_Device.GetRenderTarget(0);
            m_DepthRestore = m_Device.DepthStencilSurface;
            Surface level = m_GPUSurface.GetSurfaceLevel(0);
            m_Device.SetRenderTarget(0, level); //just texture level 0 currently
            // The device holds its own reference to the bound surface.
            level.Dispose();
            // With no depth buffer, depth testing should be off during rendering to this target.
            m_Device.DepthStencilSurface = null; //no depth buffer currently
        }

        ///<summary>End rendering onto texture</summary>
        public void EndRender()
        {
            m_Device.SetRenderTarget(0, m_RTRestore);
            m_Device.DepthStencilSurface = m_DepthRestore;
            if (m_RTRestore != null) m_RTRestore.Dispose();
            if (m_DepthRestore != null) m_DepthRestore.Dispose();
            m_RTRestore = null;
            m_DepthRestore = null;
            if (m_AutoUpdate)
            {
                UpdateOffscreenSurface();
            }
        }

        ///<summary>Load picture into GPU</summary>
        ///<remarks>Used after lock</remarks>
        public void UpdateGPUSurface()
        {
            // A locked surface cannot take part in UpdateSurface, so any lock is released first
            // and retaken afterward with autolock.
            if (m_AutoLock || m_Data != null)
            {
                Unlock();
            }
            Surface GPU = m_GPUSurface.GetSurfaceLevel(0);
            Surface SYSMEM = m_OffscreenSurface.GetSurfaceLevel(0);
            m_Device.UpdateSurface(SYSMEM, GPU);
            GPU.Dispose();
            SYSMEM.Dispose();
            if (m_AutoLock)
            {
                Lock();
            }
        }

        ///<summary>Load picture from GPU</summary>
        public void UpdateOffscreenSurface()
        {
            if (m_AutoLock || m_Data != null)
            {
                Unlock();
            }
            Surface GPU = m_GPUSurface.GetSurfaceLevel(0);
            Surface SYSMEM = m_OffscreenSurface.GetSurfaceLevel(0);
            // GetRenderTargetData needs a default pool render target source and a system memory
            // destination of the same size and format, as created here.
            m_Device.GetRenderTargetData(GPU, SYSMEM);
            GPU.Dispose();
            SYSMEM.Dispose();
            if (m_AutoLock)
            {
                Lock();
            }
        }

        ///<summary>Return GPU surface</summary>
        public Texture GetGPUSurface()
        {
            return m_GPUSurface;
        }

        ///<summary>Return offscreen surface</summary>
        public Texture GetOffscreenSurface()
        {
            return m_OffscreenSurface;
        }

        ///<summary>Return locked data</summary>
        public GraphicsStream GetLockedData()
        {
            return m_Data;
        }

        ///<summary>Lock texture</summary>
        public GraphicsStream Lock()
        {
            // Locking again without Unlock overwrites m_Data and loses the previous stream.
            return m_Data = m_OffscreenSurface.LockRectangle(0, LockFlags.None);
        }

        ///<summary>Unlock texture</summary>
        public void Unlock()
        {
            if (m_Data != null)
            {
                m_Data.Close();
                m_OffscreenSurface.UnlockRectangle(0);
                m_Data = null;
            }
        }

        ///<summary>Texture width</summary>
        public int GetXl()
        {
            return m_Xl;
        }

        ///<summary>Texture height</summary>
        public int GetYl()
        {
            return m_Yl;
        }

        ///<summary>Create surfaces</summary>
        private void CreateSurfaces()
        {
            // Usage 0 in system memory allows CPU locking and is the copy destination for
            // GetRenderTargetData.
            m_OffscreenSurface = new Texture(m_Device, m_Xl, m_Yl, 1, 0, m_Format, Pool.SystemMemory);
            m_GPUSurface = new Texture(m_Device, m_Xl, m_Yl, 1, Usage.RenderTarget, m_Format, Pool.Default);
            if (m_AutoLock)
            {
                m_Data = m_OffscreenSurface.LockRectangle(0, LockFlags.None);
            }
        }

        ///<summary>Resize render target</summary>
        ///<param name="xl">new width</param>
        ///<param name="yl">new height</param>
        public void SetSize(int xl, int yl)
        {
            // The size is stored before CreateSurfaces because it reads m_Xl and m_Yl.
            m_Xl = xl;
            m_Yl = yl;
            // Must unlock before the old system memory texture is disposed.
            Unlock();
            if (m_OffscreenSurface != null) m_OffscreenSurface.Dispose();
            if (m_GPUSurface != null) m_GPUSurface.Dispose();
            CreateSurfaces();
        }
    }
}
