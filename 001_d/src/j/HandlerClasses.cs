/*
 * Two disposable holders each pair a lock event and a Feature8071 object with a pointer to native
 * data, all static and so shared by every instance; disposing any instance releases that native
 * block.
 */
using garlanix.hidppio;
using System.Runtime.InteropServices;
using System.Threading;

namespace j
{
	internal sealed class NVConfigHandlerClass : Disposable
	{
		public static AutoResetEvent m_lock;

		public static Feature8071.NVConfig m_nvconfig;

		public static unsafe NativeNvConfig* m_nvconfig_native;

		protected sealed override unsafe void DoDispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The pointer is static, so disposing one instance frees it for all; nulling it
			// afterwards makes later disposals skip the release.
			if (m_nvconfig_native != null)
			{
				Module1.dwp(m_nvconfig_native);
				NativeNvConfig* nvconfig_native = m_nvconfig_native;
				if (nvconfig_native != null)
				{
					// The 32-bit value at offset 4 goes to clq only when it is non-zero, before
					// the 8-byte block is deleted.
					uint buffer = (uint)(*(int*)((byte*)nvconfig_native + 4));
					if (buffer != 0u)
					{
						Module1.clq(buffer);
					}
					Module1.@delete((void*)nvconfig_native, 8u);
				}
				m_nvconfig_native = null;
			}

			base.DoDispose(disposing);
		}
	}

	internal sealed class LedBinInfoHandlerClass : Disposable
	{
		public static AutoResetEvent m_lock;

		public static Feature8071.LedBinInfo m_led_bin_info;

		public static unsafe NativeLedBinInfo* m_led_bin_info_native;

		protected sealed override unsafe void DoDispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (m_led_bin_info_native != null)
			{
				// Same release order as NVConfigHandlerClass.
				Module1.dwn(m_led_bin_info_native);
				NativeLedBinInfo* led_bin_info_native = m_led_bin_info_native;
				if (led_bin_info_native != null)
				{
					uint buffer = (uint)(*(int*)((byte*)led_bin_info_native + 4));
					if (buffer != 0u)
					{
						Module1.clq(buffer);
					}
					Module1.@delete((void*)led_bin_info_native, 8u);
				}
				m_led_bin_info_native = null;
			}

			base.DoDispose(disposing);
		}
	}
}
