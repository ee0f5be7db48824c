/*
 * Exposes a native BLE library's C functions as static methods that return the library's integer
 * status codes. Each public method first calls Init, which initializes the library on first use
 * with a 512-byte read buffer and caches the result. A negative cached status skips the native
 * call and is returned instead. A missing DLL becomes BLE_NO_LIBRARY, so callers see it as an
 * ordinary error code. Close, read, write and buffer clearing take no device argument.
 */
using System;
using System.Runtime.InteropServices;

namespace DalbeDex.Core.IO.Ports.Ble
{
	public static class BleNative
	{
		/// <summary>
		/// Zero means success and every other code here is negative, which matches the rc &lt; 0
		/// test the wrappers apply to Init's status.
		/// </summary>
		public const int BLE_OK = 0;
		public const int BLE_UNKNOWN_ERR = -1;
		public const int BLE_NO_LIBRARY = -2;
		public const int BLE_LIB_NO_INIT = -10;
		public const int BLE_LIB_WRONG_PARAMS = -11;
		public const int BLE_LIB_MEMORY_ERR = -12;
		public const int BLE_LIB_NO_DEVICES = -13;
		public const int BLE_LIB_NO_READ_CHAR = -14;
		public const int BLE_LIB_NO_WRITE_CHAR = -15;
		public const int BLE_LIB_DEVICE_CLOSED = -16;
		public const int BLE_LIB_OVERRIDE = -17;
		public const int BLE_DEV_NO_CLASS = -30;
		public const int BLE_DEV_GET_ERR = -31;
		public const int BLE_DEV_WRONG_NUM = -32;
		public const int BLE_DEV_NOT_ALLOWED = -33;
		public const int BLE_DEV_NO_DEVICE = -34;
		public const int BLE_DEV_NO_SERVICE = -35;
		public const int BLE_DEV_NO_CHAR = -36;
		public const int BLE_DEV_WRONG_CHAR = -37;
		public const int BLE_DEV_WRONG_CB = -38;
		public const int BLE_DEV_WRONG_PARAM = -39;
		public const int BLE_DEV_FAIL = -40;
		public const int BLE_DEV_MEMORY_ERR = -41;

		private const uint DEFAULT_READ_BUFFER_SIZE = 512;

		/// <summary>
		/// Null until the first Init call. After that it holds the first init status, failures
		/// included, so a failed init is never retried.
		/// </summary>
		private static int? _initialized;


		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_InitLibrary")]
		private static extern int BLE_InitLibraryInternal(UInt32 readBufSize);

		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_FreeLibrary")]
		private static extern int BLE_FreeLibraryInternal();

		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_GetDeviceNumbers")]
		private static extern int BLE_GetDeviceNumbersInternal();

		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_DeviceOpen")]
		private static extern int BLE_DeviceOpenInternal(int deviceNumber, UInt32 speed);

		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_DeviceClose")]
		private static extern int BLE_DeviceCloseInternal();

		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_DeviceRead")]
		private static extern int BLE_DeviceReadInternal(byte[] buffer, int length);

		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_DeviceWrite")]
		private static extern int BLE_DeviceWriteInternal(byte[] buffer, int length);

		[DllImport("BleLibrary.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "BLE_ClearReadBuffer")]
		private static extern int BLE_ClearReadBufferInternal();


		private static int Init()
		{
			if (!_initialized.HasValue)
			{
				try
				{
					// The first call into the DLL is where the runtime loads it, so a missing
					// library surfaces as the exception caught below.
					_initialized = BLE_InitLibraryInternal(DEFAULT_READ_BUFFER_SIZE);
				}
				catch (DllNotFoundException)
				{
					// A machine without the native library has no BLE ports.
					_initialized = BLE_NO_LIBRARY;
				}
			}

			return _initialized.Value;
		}


		public static int GetDeviceNumbers()
		{
			var rc = Init();
			// Only Init's status is checked here; once init has succeeded, the native result is
			// returned unchanged.
			return rc < 0 ? rc : BLE_GetDeviceNumbersInternal();
		}


		public static int DeviceOpen(int deviceNumber, int speed)
		{
			var rc = Init();
			// The cast reinterprets the bits, so a negative speed such as -1 reaches the library
			// as 4294967295.
			return rc < 0 ? rc : BLE_DeviceOpenInternal(deviceNumber, (uint)speed);
		}


		public static int DeviceClose()
		{
			var rc = Init();
			return rc < 0 ? rc : BLE_DeviceCloseInternal();
		}


		public static int DeviceRead(byte[] buffer, int length)
		{
			var rc = Init();
			return rc < 0 ? rc : BLE_DeviceReadInternal(buffer, length);
		}


		public static int DeviceWrite(byte[] buffer, int length)
		{
			var rc = Init();
			return rc < 0 ? rc : BLE_DeviceWriteInternal(buffer, length);
		}


		public static int ClearReadBuffer()
		{
			var rc = Init();
			return rc < 0 ? rc : BLE_ClearReadBufferInternal();
		}
	}
}
