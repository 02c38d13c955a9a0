/*
 * Enumerates the machine's display adapters through the D3DKMT kernel-thunk functions exported by
 * gdi32.dll, keeps those whose PCI vendor ID equals PCI_DEV_VENDOR_INTEL, and then talks to the
 * driver of one chosen adapter through driver-private escapes to count and list the processes
 * holding active firmware-update contexts. KmQueryDevices builds a ToolState whose Devices list
 * holds one PciDeviceData per kept adapter. The caller then sets SelectedAdapter and calls
 * InitializeEscapeInterface, which opens the adapter and creates a device, storing the handles
 * back into the list entry. Only then do GetNumberOfGscContexts and GetGscContextInfo work,
 * because both send escapes on the stored hAdapter. Every native call goes through a byte-array
 * round trip: a struct is marshalled to bytes, copied into an AllocHGlobal buffer, passed to the
 * kernel, and read back from the same buffer.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Installer.Core.Utilities.Logging;
using PInvoke;
using LUID = Installer.Core.WindowsApi.Gdi32Api.Gdi32Api.LUID;

namespace Installer.Core.WindowsApi.Gdi32Api
{
   /// <summary>
   /// The class holds no static state of its own; everything that must persist between calls lives
   /// in the ToolState value the caller passes around.
   /// </summary>
   public static class Gdi32Api
   {
      #region DLL import
      /// <summary>
      /// Each import below takes its argument struct by ref, so the kernel can write output fields
      /// back into it, and returns an NTSTATUS where zero means success.
      /// </summary>
      private const string GDI32_DLL = "gdi32.dll";

      /// <summary>
      /// On return NumAdapters holds how many entries of Adapters were filled, each with its own
      /// adapter handle and LUID.
      /// </summary>
      [DllImport(GDI32_DLL, SetLastError = true)]
      private static extern NTSTATUS D3DKMTEnumAdapters(ref D3DKMT_ENUMADAPTERS EnumAdapters);

      /// <summary>
      /// Takes AdapterLuid as input and writes a newly opened handle into hAdapter.
      /// </summary>
      [DllImport(GDI32_DLL, SetLastError = true)]
      private static extern NTSTATUS D3DKMTOpenAdapterFromLuid(ref D3DKMT_OPENADAPTERFROMLUID Luid);

      /// <summary>
      /// Type selects the query, and the kernel reads and writes PrivateDriverDataSize bytes at
      /// pPrivateDriverData.
      /// </summary>
      [DllImport(GDI32_DLL, SetLastError = true)]
      private static extern NTSTATUS D3DKMTQueryAdapterInfo(ref D3DKMT_QUERYADAPTERINFO queryAdapterInfo);

      /// <summary>
      /// Every handle obtained from the enumeration or from OpenAdapterFromLuid is released through
      /// this call.
      /// </summary>
      [DllImport(GDI32_DLL, SetLastError = true)]
      private static extern NTSTATUS D3DKMTCloseAdapter(ref D3DKMT_CLOSEADAPTER closeAdapter);

      /// <summary>
      /// The kernel forwards the buffer at pPrivateDriverData to the adapter's driver, which may
      /// overwrite it in place with its reply.
      /// </summary>
      [DllImport(GDI32_DLL, SetLastError = true)]
      private static extern NTSTATUS D3DKMTEscape(ref D3DKMT_ESCAPE escapeData);

      /// <summary>
      /// Writes the new device handle into hDevice.
      /// </summary>
      [DllImport(GDI32_DLL, SetLastError = true)]
      private static extern NTSTATUS D3DKMTCreateDevice(ref D3DKMT_CREATEDEVICE pCreateDevice);
      #endregion

      #region Class enums
      /// <summary>
      /// The underlying type is long, so the field occupies 8 bytes in GFX_ESCAPE_HEADER. Values
      /// count up implicitly from 0; CUICOM_CONTROL deliberately shares 1 with DISPLAY_CONTROL, so
      /// the count continues from 1 and GFX_ESCAPE_FWU comes out at 29, while PERF_STATS restarts
      /// the sequence at 100.
      /// </summary>
      public enum GFX_ESCAPE_CODE_T : long
      {
         GFX_ESCAPE_CODE_DEBUG_CONTROL,
         GFX_ESCAPE_DISPLAY_CONTROL = 1,
         GFX_ESCAPE_CUICOM_CONTROL = 1,
         GFX_ESCAPE_GMM_CONTROL,
         GFX_ESCAPE_CAMARILLO_CONTROL,
         GFX_ESCAPE_ROTATION_CONTROL,
         GFX_ESCAPE_PAVP_CONTROL,
         GFX_ESCAPE_UMD_GENERAL_CONTROL,
         GFX_ESCAPE_RESOURCE_CONTROL,
         GFX_ESCAPE_SOFTBIOS_CONTROL,
         GFX_ESCAPE_ACPI_CONTROL,
         GFX_ESCAPE_CODE_KM_DAF,
         GFX_ESCAPE_CODE_PERF_CONTROL,
         GFX_ESCAPE_IGPA_INSTRUMENTATION_CONTROL,
         GFX_ESCAPE_CODE_OCA_TEST_CONTROL,
         GFX_ESCAPE_AUTHCHANNEL,
         GFX_ESCAPE_SHARED_RESOURCE,
         GFX_ESCAPE_PWRCONS_CONTROL,
         GFX_ESCAPE_KMD,
         GFX_ESCAPE_DDE,
         GFX_ESCAPE_IFFS,
         GFX_ESCAPE_TOOLS_CONTROL,
         GFX_ESCAPE_ULT_FW,
         GFX_ESCAPE_HDCP_SRVC,
         GFX_ESCAPE_KM_GUC,
         GFX_ESCAPE_EVENT_PROFILING,
         GFX_ESCAPE_WAFTR,
         GFX_ESCAPE_KM_GUC_INTERNAL,
         GFX_ESCAPE_PSMI,
         GFX_ESCAPE_GSC_DEBUG,
         GFX_ESCAPE_FWU,
         GFX_ESCAPE_PERF_STATS = 100,
         GFX_ESCAPE_SW_DECRYPTION,
         GFX_ESCAPE_CHECK_PRESENT_DURATION_SUPPORT,
         GFX_ESCAPE_GET_DISPLAYINFO_ESCAPE,
         GFX_ESCAPE_VIRTUAL_DISPLAYS,
         GFX_ESCAPE_SECURESPRITE_BANDWIDTH,
         GFX_ESCAPE_MISC,
         GFX_ESCAPE_VGPU,
         GFX_ESCAPE_GET_MMIO_PTR,
         GFX_MAX_ESCAPE_CODES
      }

      /// <summary>
      /// Minor codes for the FWU escape, numbered from 0, so QUERY_ACTIVE_CTX_COUNT is 2 and
      /// QUERY_ACTIVE_CTX_INFO is 3; they are written into GFX_ESCAPE_FWU_DATA_COMMON.EscapeCode.
      /// </summary>
      public enum GFX_ESCAPE_FWU_CODE : uint
      {
         GFX_ESCAPE_CODE_FWU_SET_FWU_STATUS,
         GFX_ESCAPE_CODE_FWU_QUERY_FWU_STATUS,
         GFX_ESCAPE_CODE_FWU_QUERY_ACTIVE_CTX_COUNT,
         GFX_ESCAPE_CODE_FWU_QUERY_ACTIVE_CTX_INFO,
         GFX_ESCAPE_CODE_FWU_MAX
      }

      /// <summary>
      /// Placed in D3DKMT_ESCAPE.Type; the escape code here only ever uses DRIVERPRIVATE, which
      /// routes the private data buffer to the adapter's own driver.
      /// </summary>
      [Flags]
      public enum D3DKMT_ESCAPETYPE : uint
      {
         D3DKMT_ESCAPE_DRIVERPRIVATE            = 0x00000000,
         D3DKMT_ESCAPE_VIDMM                    = 0x00000001,
         D3DKMT_ESCAPE_TDRDBGCTRL               = 0x00000002,
         D3DKMT_ESCAPE_VIDSCH                   = 0x00000003,
         D3DKMT_ESCAPE_DEVICE                   = 0x00000004,
         D3DKMT_ESCAPE_DMM                      = 0x00000005,
         D3DKMT_ESCAPE_DEBUG_SNAPSHOT           = 0x00000006,
         D3DKMT_ESCAPE_DRT_TEST                 = 0x00000008,
         D3DKMT_ESCAPE_DIAGNOSTICS              = 0x00000009,
         D3DKMT_ESCAPE_OUTPUTDUPL_SNAPSHOT      = 0x0000000A,
         D3DKMT_ESCAPE_OUTPUTDUPL_DIAGNOSTICS   = 0x0000000B,
         D3DKMT_ESCAPE_BDD_PNP                  = 0x0000000C,
         D3DKMT_ESCAPE_BDD_FALLBACK             = 0x0000000D,
         D3DKMT_ESCAPE_ACTIVATE_SPECIFIC_DIAG   = 0x0000000E,
         D3DKMT_ESCAPE_MODES_PRUNED_OUT         = 0x0000000F,
         D3DKMT_ESCAPE_WHQL_INFO                = 0x00000010,
         D3DKMT_ESCAPE_BRIGHTNESS               = 0x00000011,
         D3DKMT_ESCAPE_EDID_CACHE               = 0x00000012,
         D3DKMT_ESCAPE_MIRACAST_DISPLAY_REQUEST = 0x00000014,
         D3DKMT_ESCAPE_HISTORY_BUFFER_STATUS    = 0x00000015,
         D3DKMT_ESCAPE_MIRACAST_ADAPTER_DIAG_INFO  = 0x00000017,
         D3DKMT_ESCAPE_FORCE_BDDFALLBACK_HEADLESS  = 0x00000018,
         D3DKMT_ESCAPE_REQUEST_MACHINE_CRASH    = 0x00000019,
         D3DKMT_ESCAPE_SOFTGPU_ENABLE_DISABLE_HMD = 0x0000001B,
         D3DKMT_ESCAPE_PROCESS_VERIFIER_OPTION = 0x0000001C,
         D3DKMT_ESCAPE_ADAPTER_VERIFIER_OPTION = 0x0000001D,
         D3DKMT_ESCAPE_IDD_REQUEST            = 0x0000001E,
         D3DKMT_ESCAPE_DOD_SET_DIRTYRECT_MODE  = 0x0000001F,
         D3DKMT_ESCAPE_LOG_CODEPOINT_PACKET   = 0x00000020,
         D3DKMT_ESCAPE_LOG_USERMODE_DAIG_PACKET = 0x00000021,
         D3DKMT_ESCAPE_GET_EXTERNAL_DIAGNOSTICS = 0x00000022,
         D3DKMT_ESCAPE_GET_DISPLAY_CONFIGURATIONS = 0x00000024,
         D3DKMT_ESCAPE_QUERY_IOMMU_STATUS       = 0x00000025,
         D3DKMT_ESCAPE_CCD_DATABASE = 0x00000026,
         D3DKMT_ESCAPE_QUERY_DMA_REMAPPING_STATUS = 0x00000027,

         /// <summary>
         /// START and HIP_DEVICE_INFO share 0x400, so that value has two names and Enum.ToString
         /// may print either one.
         /// </summary>
         D3DKMT_ESCAPE_WIN32K_START             = 0x00000400,
         D3DKMT_ESCAPE_WIN32K_HIP_DEVICE_INFO   = 0x00000400,

         D3DKMT_ESCAPE_WIN32K_QUERY_CD_ROTATION_BLOCK  = 0x00000401,
         D3DKMT_ESCAPE_WIN32K_DPI_INFO                 = 0x00000402,
         D3DKMT_ESCAPE_WIN32K_PRESENTER_VIEW_INFO      = 0x00000403,

         D3DKMT_ESCAPE_WIN32K_SYSTEM_DPI               = 0x00000404,
         D3DKMT_ESCAPE_WIN32K_BDD_FALLBACK             = 0x00000405,
         D3DKMT_ESCAPE_WIN32K_DDA_TEST_CTL             = 0x00000406,
         D3DKMT_ESCAPE_WIN32K_USER_DETECTED_BLACK_SCREEN   = 0x00000407,

         D3DKMT_ESCAPE_WIN32K_DISPBROKER_TEST          = 0x0000040B,

         D3DKMT_ESCAPE_WIN32K_COLOR_PROFILE_INFO           = 0x0000040C,
         D3DKMT_ESCAPE_WIN32K_SET_DIMMED_STATE             = 0x0000040D,
         D3DKMT_ESCAPE_WIN32K_SPECIALIZED_DISPLAY_TEST     = 0x0000040E,
      }

      /// <summary>
      /// Bit values for D3DKMT_ESCAPE.Flags; the escapes built in this class leave Flags at zero.
      /// Reserved2 is a mask over bits 8 to 31 rather than a single flag.
      /// </summary>
      [Flags]
      public enum D3DDDI_ESCAPEFLAGS : uint
      {
         HardwareAccess = 0x00000001,
         DeviceStatusQuery = 0x00000002,
         ChangeFrameLatency = 0x00000004,
         NoAdapterSynchronization = 0x00000008,
         Reserved = 0x00000010,
         VirtualMachineData = 0x00000020,
         DriverKnownEscape = 0x00000040,
         DriverCommonEscape = 0x00000080,          // Specifies if the DriverCommonEscape is used. Driver should ignore other flags
         Reserved2 = 0xFFFFFF00
      }

      /// <summary>
      /// Bits read from the KMTQAITYPE_ADAPTERTYPE query; QueryAdapterInfoFromLuid masks each named
      /// bit out of the returned value.
      /// </summary>
      [Flags]
      public enum D3DKMT_ADAPTERTYPE_FLAGS : uint 
      {
         RenderSupported = 0x00000001,
         DisplaySupported = 0x00000002,
         SoftwareDevice = 0x00000004,
         PostDevice = 0x00000008,
         HybridDiscrete = 0x00000010,
         HybridIntegrated = 0x00000020,
         IndirectDisplayDevice = 0x00000040,
         Paravirtualized = 0x00000080,
         ACGSupported = 0x00000100,
         SupportSetTimingsFromVidPn = 0x00000200,
         Detachable = 0x00000400,
         ComputeOnly = 0x00000800,
         Prototype = 0x00001000,
         RuntimePowerManagement = 0x00002000,
         /// <summary>
         /// The Reserved_ members are high-bit masks, not single flags, and they overlap named
         /// bits; for example HybridDiscrete (0x10) lies inside Reserved_28Bits.
         /// </summary>
         Reserved_18Bits = 0xFFFFC000,
         Reserved_19Bits = 0xFFFFE000,
         Reserved_21Bits = 0xFFFFF000,
         Reserved_25Bits = 0xFFFFF800,
         Reserved_28Bits = 0xFFFFFFF0
      }

      /// <summary>
      /// The values are sent to the kernel as-is, so member order matters. Counting from 0 gives
      /// GETSEGMENTSIZE 3, ADAPTERGUID 4, ADAPTERADDRESS 6 and ADAPTERREGISTRYINFO 8.
      /// </summary>
      [Flags]
      public enum KMTQUERYADAPTERINFOTYPE : uint
      {
         KMTQAITYPE_UMDRIVERPRIVATE,
         KMTQAITYPE_UMDRIVERNAME,
         KMTQAITYPE_UMOPENGLINFO,
         KMTQAITYPE_GETSEGMENTSIZE,
         KMTQAITYPE_ADAPTERGUID,
         KMTQAITYPE_FLIPQUEUEINFO,
         KMTQAITYPE_ADAPTERADDRESS,
         KMTQAITYPE_SETWORKINGSETINFO,
         KMTQAITYPE_ADAPTERREGISTRYINFO,
         KMTQAITYPE_CURRENTDISPLAYMODE,
         KMTQAITYPE_MODELIST,
         KMTQAITYPE_CHECKDRIVERUPDATESTATUS,
         KMTQAITYPE_VIRTUALADDRESSINFO,
         KMTQAITYPE_DRIVERVERSION,
         /// <summary>
         /// The explicit 15 skips 14; counting on from here gives PHYSICALADAPTERCOUNT 30 and
         /// PHYSICALADAPTERDEVICEIDS 31.
         /// </summary>
         KMTQAITYPE_ADAPTERTYPE = 15,
         KMTQAITYPE_OUTPUTDUPLCONTEXTSCOUNT,
         KMTQAITYPE_WDDM_1_2_CAPS,
         KMTQAITYPE_UMD_DRIVER_VERSION,
         KMTQAITYPE_DIRECTFLIP_SUPPORT,
         KMTQAITYPE_MULTIPLANEOVERLAY_SUPPORT,
         KMTQAITYPE_DLIST_DRIVER_NAME,
         KMTQAITYPE_WDDM_1_3_CAPS,
         KMTQAITYPE_MULTIPLANEOVERLAY_HUD_SUPPORT,
         KMTQAITYPE_WDDM_2_0_CAPS,
         KMTQAITYPE_NODEMETADATA,
         KMTQAITYPE_CPDRIVERNAME,
         KMTQAITYPE_XBOX,
         KMTQAITYPE_INDEPENDENTFLIP_SUPPORT,
         KMTQAITYPE_MIRACASTCOMPANIONDRIVERNAME,
         KMTQAITYPE_PHYSICALADAPTERCOUNT,
         KMTQAITYPE_PHYSICALADAPTERDEVICEIDS,
         KMTQAITYPE_DRIVERCAPS_EXT,
         KMTQAITYPE_QUERY_MIRACAST_DRIVER_TYPE,
         KMTQAITYPE_QUERY_GPUMMU_CAPS,
         KMTQAITYPE_QUERY_MULTIPLANEOVERLAY_DECODE_SUPPORT,
         KMTQAITYPE_QUERY_HW_PROTECTION_TEARDOWN_COUNT,
         KMTQAITYPE_QUERY_ISBADDRIVERFORHWPROTECTIONDISABLED,
         KMTQAITYPE_MULTIPLANEOVERLAY_SECONDARY_SUPPORT,
         KMTQAITYPE_INDEPENDENTFLIP_SECONDARY_SUPPORT,
         KMTQAITYPE_PANELFITTER_SUPPORT,
         KMTQAITYPE_PHYSICALADAPTERPNPKEY,
         KMTQAITYPE_GETSEGMENTGROUPSIZE,
         KMTQAITYPE_MPO3DDI_SUPPORT,
         KMTQAITYPE_HWDRM_SUPPORT,
         KMTQAITYPE_MPOKERNELCAPS_SUPPORT,
         KMTQAITYPE_MULTIPLANEOVERLAY_STRETCH_SUPPORT,
         KMTQAITYPE_GET_DEVICE_VIDPN_OWNERSHIP_INFO,
         KMTQAITYPE_QUERYREGISTRY,
         KMTQAITYPE_KMD_DRIVER_VERSION,
         KMTQAITYPE_BLOCKLIST_KERNEL,
         KMTQAITYPE_BLOCKLIST_RUNTIME,
         KMTQAITYPE_ADAPTERGUID_RENDER,
         KMTQAITYPE_ADAPTERADDRESS_RENDER,
         KMTQAITYPE_ADAPTERREGISTRYINFO_RENDER,
         KMTQAITYPE_CHECKDRIVERUPDATESTATUS_RENDER,
         KMTQAITYPE_DRIVERVERSION_RENDER,
         KMTQAITYPE_ADAPTERTYPE_RENDER,
         KMTQAITYPE_WDDM_1_2_CAPS_RENDER,
         KMTQAITYPE_WDDM_1_3_CAPS_RENDER,
         KMTQAITYPE_QUERY_ADAPTER_UNIQUE_GUID,
         KMTQAITYPE_NODEPERFDATA,
         KMTQAITYPE_ADAPTERPERFDATA,
         KMTQAITYPE_ADAPTERPERFDATA_CAPS,
         KMTQUITYPE_GPUVERSION,
         KMTQAITYPE_DRIVER_DESCRIPTION,
         KMTQAITYPE_DRIVER_DESCRIPTION_RENDER,
         KMTQAITYPE_SCANOUT_CAPS,
         KMTQAITYPE_PARAVIRTUALIZATION_RENDER,
         KMTQAITYPE_SERVICENAME,
         KMTQAITYPE_WDDM_2_7_CAPS,
         KMTQAITYPE_DISPLAY_UMDRIVERNAME,
         KMTQAITYPE_TRACKEDWORKLOAD_SUPPORT,
         KMTQAITYPE_HYBRID_DLIST_DLL_SUPPORT,
         KMTQAITYPE_DISPLAY_CAPS,
         KMTQAITYPE_WDDM_2_9_CAPS,
         KMTQAITYPE_CROSSADAPTERRESOURCE_SUPPORT,
         KMTQAITYPE_WDDM_3_0_CAPS,
         KMTQAITYPE_WSAUMDIMAGENAME,
         KMTQAITYPE_VGPUINTERFACEID,
         KMTQAITYPE_WDDM_3_1_CAPS
      }
      #endregion

      #region Class Constants
      /// <summary>
      /// Sentinel for "no adapter chosen"; KmOpenAdapter and KmCreateDevice return -EINVAL when
      /// handed this index.
      /// </summary>
      public const int WIN_PCI_ADAPTER_INVALID = -1;
      /// <summary>
      /// QueryAdapterInfoFromLuid compares each adapter's VendorID against this, and only matching
      /// adapters are added to ToolState.Devices.
      /// </summary>
      public const ushort PCI_DEV_VENDOR_INTEL = 0x8086;
      /// <summary>
      /// Compared against NTSTATUS values that have been cast to uint in QueryAdapterInfoFromLuid.
      /// </summary>
      public const uint STATUS_SUCCESS = 0;
      /// <summary>
      /// Returned negated, so the Km helpers report -22 for a bad index or a failed open or create.
      /// </summary>
      public const int EINVAL = 22;
      #endregion

      #region Class structs
      /// <summary>
      /// Packs two fields into one 32-bit word: the low 24 bits are SlotId and the high 8 bits are
      /// Reserved. For example, Value 0x12000005 reads as SlotId 5 and Reserved 0x12.
      /// </summary>
      public struct PatchLocationStruct
      {
         private uint _value;
         public uint SlotId
         {
            get => _value & 0x00FFFFFF;
            // Keeps the top byte and drops any input bits above bit 23, so setting 0x01000007
            // stores SlotId 7.
            set => _value = (_value & 0xFF000000) | (value & 0x00FFFFFF);
         }
         

         public uint Reserved
         {
            get => (_value & 0xFF000000) >> 24;
            // Only the low 8 bits of the input are kept, so setting 0x1FF stores 0xFF.
            set => _value = (_value & 0x00FFFFFF) | ((value & 0xFF) << 24);
         }
         

         public uint Value
         {
            get => _value;
            set => _value = value;
         }
      }

      // ReSharper disable once InconsistentNaming
      [StructLayout(LayoutKind.Explicit)]
      public struct D3DDDI_PATCHLOCATIONLIST
      {
         /// <summary>
         /// Fields sit at fixed 4-byte steps, which makes each record 24 bytes; PatchLocation
         /// marshals as its single uint at offset 4.
         /// </summary>
         [FieldOffset(0)]
         public uint AllocationIndex;

         [FieldOffset(4)]
         [MarshalAs(UnmanagedType.Struct)]
         public PatchLocationStruct PatchLocation;

         [FieldOffset(8)]
         public uint DriverId;

         [FieldOffset(12)]
         public uint AllocationOffset;

         [FieldOffset(16)]
         public uint PatchOffset;

         [FieldOffset(20)]
         public uint SplitOffset;
      }

      // ReSharper disable once InconsistentNaming
      [StructLayout(LayoutKind.Explicit)]
      public struct D3DDDI_ESCAPEFLAGS_UNION
      {
         /// <summary>
         /// Flags and Value overlay the same 4 bytes, so either view reads or writes the whole flag
         /// word.
         /// </summary>
         [FieldOffset(0)]
         public D3DDDI_ESCAPEFLAGS Flags;

         [FieldOffset(0)]
         public uint Value;

      }

      /// <summary>
      /// Copied field-for-field from D3DKMT_ADAPTERADDRESS when a PciDeviceData is built.
      /// </summary>
      public struct AddressData
      {
         public uint bus;
         public uint device;
         public uint function;
      }

      public struct D3DKMT_ADAPTERADDRESS
      {
         public uint BusNumber;
         public uint DeviceNumber;
         public uint FunctionNumber;
      }

      /// <summary>
      /// One entry per enumerated adapter, 20 bytes when marshalled: handle, 8-byte LUID, source
      /// count and a 4-byte BOOL.
      /// </summary>
      public struct D3DKMT_ADAPTERINFO
      {
         public uint hAdapter;
         public LUID AdapterLuid;
         public uint NumOfSources;

         /// <summary>
         /// Marshalled as a 4-byte Win32 BOOL so that the next Adapters entry starts at the right
         /// offset.
         /// </summary>
         [MarshalAs(UnmanagedType.Bool)]
         public bool bPrecisePresentRegionsPreferred;
      }

      /// <summary>
      /// Four fixed 260-wide-char buffers; the marshaller turns each one into a string that stops
      /// at the first null character.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      public struct D3DKMT_ADAPTERREGISTRYINFO
      {
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
         public string AdapterString;

         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
         public string BiosString;

         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
         public string DacType;

         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
         public string ChipType;
      }

      /// <summary>
      /// FlagsUnion overlays Value on Flags so the code can mask the raw word without casting the
      /// enum.
      /// </summary>
      public struct D3DKMT_ADAPTERTYPE
      {
         [StructLayout(LayoutKind.Explicit)]
         public struct FlagsUnion
         {
            [FieldOffset(0)]
            public D3DKMT_ADAPTERTYPE_FLAGS Flags;

            [FieldOffset(0)]
            public uint Value;
         }

         public FlagsUnion Flags;
      }

      /// <summary>
      /// Carries the single handle to release.
      /// </summary>
      public struct D3DKMT_CLOSEADAPTER
      {
         public uint hAdapter;
      }

      /// <summary>
      /// KmCreateDevice sets LegacyMode to 0 and leaves RequestVSync at its default of 0.
      /// </summary>
      public struct D3DKMT_CREATEDEVICEFLAGS
      {
         public uint LegacyMode;
         public uint RequestVSync;
      }

      /// <summary>
      /// hAdapter and Flags are inputs; hDevice is the output kept by KmCreateDevice. The pointer
      /// and size fields are returned by the kernel but not read here.
      /// </summary>
      public struct D3DKMT_CREATEDEVICE
      {
         public uint hAdapter;
         public D3DKMT_CREATEDEVICEFLAGS Flags;
         public uint hDevice;
         public nint pCommandBuffer;
         public uint CommandBufferSize;
         public nint pAllocationList;
         public uint AllocationListSize;
         public nint pPatchLocationList;
         public uint PatchLocationListSize;
      }

      /// <summary>
      /// Only VendorID and DeviceID are used, and both are narrowed to ushort when copied into
      /// PciDeviceData.
      /// </summary>
      public struct D3DKMT_DEVICE_IDS
      {
         public uint VendorID;
         public uint DeviceID;
         public uint SubVendorID;
         public uint SubSystemID;
         public uint RevisionID;
         public uint BusType;
      }

      public struct D3DKMT_ENUMADAPTERS
      {
         /// <summary>
         /// Fixes the marshalled array at 16 entries, making the whole struct 4 + 16 × 20 = 324
         /// bytes; adapters beyond this count are not reported.
         /// </summary>
         public const int MAX_ENUM_ADAPTERS = 16;

         [MarshalAs(UnmanagedType.U4)]
         public uint NumAdapters;

         /// <summary>
         /// A fresh struct has a null array; the entries become readable only after
         /// D3DKMTEnumAdapters returns, and only the first NumAdapters of them are meaningful.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_ENUM_ADAPTERS)]
         public D3DKMT_ADAPTERINFO[] Adapters;
      }

      /// <summary>
      /// Escape request: hAdapter selects the adapter, while pPrivateDriverData and
      /// PrivateDriverDataSize describe the buffer exchanged with the driver.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      public struct D3DKMT_ESCAPE
      {
         public uint hAdapter;
         public uint hDevice;
         public D3DKMT_ESCAPETYPE Type;
         public D3DDDI_ESCAPEFLAGS Flags;
         /// <summary>
         /// Points at an AllocHGlobal block owned by the calling method, which frees it in a
         /// finally block after the escape.
         /// </summary>
         public nint pPrivateDriverData;
         public uint PrivateDriverDataSize;
         public uint hContext;
      }

      /// <summary>
      /// AdapterLuid is the input; the kernel writes a fresh handle into hAdapter, replacing
      /// whatever the caller stored there.
      /// </summary>
      public struct D3DKMT_OPENADAPTERFROMLUID
      {
         public LUID AdapterLuid;
         public uint hAdapter;
      }

      /// <summary>
      /// Filled by the PHYSICALADAPTERCOUNT query; QueryAdapterInfoFromLuid checks only that the
      /// query succeeds.
      /// </summary>
      public struct D3DKMT_PHYSICAL_ADAPTER_COUNT
      {
         public uint Count;
      }

      public struct D3DKMT_QUERYADAPTERINFO
      {
         public uint hAdapter;
         public KMTQUERYADAPTERINFOTYPE Type;
         public nint pPrivateDriverData;
         public uint PrivateDriverDataSize;
      }

      /// <summary>
      /// PhysicalAdapterIndex is an input that travels inside the same buffer, which is why
      /// QueryAdapterInfo&lt;T&gt; marshals the caller's value in before the call.
      /// </summary>
      public struct D3DKMT_QUERY_DEVICE_IDS
      {
         public uint PhysicalAdapterIndex;
         public D3DKMT_DEVICE_IDS DeviceIds;
      }

      /// <summary>
      /// Byte counts as 64-bit values; they are converted to nuint for MemoryData.
      /// </summary>
      public struct D3DKMT_SEGMENTSIZEINFO
      {
         public ulong DedicatedVideoMemorySize;
         public ulong DedicatedSystemMemorySize;
         public ulong SharedSystemMemorySize;
      }

      // size is 16 bytes
      [StructLayout(LayoutKind.Explicit, Size = 16)]
      public struct GFX_ESCAPE_HEADER
      {
         /// <summary>
         /// Two views share these 16 bytes. Size, CheckSum and EscapeCode make up the first view;
         /// ulReserved1, the two version halves and the major and minor codes make up the second.
         /// </summary>
         [FieldOffset(0)]
         public uint Size;
         [FieldOffset(4)]
         public uint CheckSum;

         /// <summary>
         /// Because the enum is a long, it spans offsets 8 to 15 and overlaps uiMinorEscapeCode at
         /// 12. On little-endian hardware, setting it to a value below 2^32 also writes 0 into the
         /// minor code.
         /// </summary>
         [FieldOffset(8)]
         public GFX_ESCAPE_CODE_T EscapeCode;

         /// <summary>
         /// Aliases Size; writing either field changes the other.
         /// </summary>
         [FieldOffset(0)]
         public uint ulReserved1;
         [FieldOffset(4)]
         public ushort usEscapeVersion;
         [FieldOffset(6)]
         public ushort usFileVersion;

         [FieldOffset(8)]
         public GFX_ESCAPE_CODE_T ulMajorEscapeCode;
         [FieldOffset(12)]
         public uint uiMinorEscapeCode;
      }

      /// <summary>
      /// With Pack = 1 there is no padding: a 16-byte header plus a 4-byte minor code makes 20
      /// bytes.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct GFX_ESCAPE_FWU_DATA_COMMON
      {
         public GFX_ESCAPE_HEADER Header;
         public GFX_ESCAPE_FWU_CODE EscapeCode;
      }

      /// <summary>
      /// With Pack = 1 and Unicode, each record is 4 + 260 × 2 = 524 bytes. The escape reply lays
      /// these records out back to back.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
      public struct GFX_ESCAPE_FWU_ACTIVE_CTX_REC
      {
         public uint ProcessId;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
         public string ProcessName;
      }

      /// <summary>
      /// 24 bytes in total; the driver writes its answer into ActiveContextCount at offset 20.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_COUNT_DATA
      {
         public GFX_ESCAPE_FWU_DATA_COMMON Common;
         public uint ActiveContextCount;
      }

      /// <summary>
      /// ContextRecords is pointer-sized and marks where the inline records begin, at offset 24;
      /// the whole struct is 32 bytes in a 64-bit process and 28 in a 32-bit one.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_INFO_DATA
      {
         public GFX_ESCAPE_FWU_DATA_COMMON Common;
         public uint RecordsFilled;
         public nint ContextRecords;
      }

      /// <summary>
      /// Describes the same reply with the records as a managed array; the methods shown read
      /// records through the pointer-sized variant and step through the buffer by hand.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Pack = 1)]
      public struct GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_INFO_DATA2
      {
         public GFX_ESCAPE_FWU_DATA_COMMON Common;
         public uint RecordsFilled;
         public GFX_ESCAPE_FWU_ACTIVE_CTX_REC[] ContextRecords;
      }

      /// <summary>
      /// Managed copy of one record, returned by GetGscContextInfo so callers never touch unmanaged
      /// memory.
      /// </summary>
      public struct GscContextInfo
      {
         public uint ProcessId {get;set;}
         public string ProcessName { get; set; }
      }

      /// <summary>
      /// Adapters are matched on both halves; the log message prints HighPart in hex followed by
      /// LowPart padded to 8 hex digits.
      /// </summary>
      public struct LUID
      {
         public uint LowPart;
         public int HighPart;
      }

      /// <summary>
      /// Filled through new UIntPtr(ulong), so the sizes keep full 64-bit range only in a 64-bit
      /// process.
      /// </summary>
      public struct MemoryData
      {
         public nuint dedicated_video_memory_size;
         public nuint dedicated_system_memory_size;
         public nuint shared_system_memory_size;
      }

      /// <summary>
      /// Per-adapter record kept in ToolState.Devices. Because it is a struct, code that changes
      /// is_open, hAdapter or hDevice must write the modified copy back into the list.
      /// </summary>
      public struct PciDeviceData
      {
         [MarshalAs(UnmanagedType.LPStr)]
         public string adapter_name;
         [MarshalAs(UnmanagedType.LPStr)]
         public string bios_name;
         [MarshalAs(UnmanagedType.LPStr)]
         public string dac_type;
         [MarshalAs(UnmanagedType.LPStr)]
         public string chip_type;
         /// <summary>
         /// U1 makes the bool a single byte rather than a 4-byte BOOL.
         /// </summary>
         [MarshalAs(UnmanagedType.U1)]
         public bool is_discrete;
         public ushort vendor_id;
         public ushort dev_id;
         public AddressData address;
         public MemoryData memory;
         public FeaturesUnion features;
         public LUID luid;
         [MarshalAs(UnmanagedType.U1)]
         public bool is_open;
         /// <summary>
         /// Both handles stay 0 until KmOpenAdapter and KmCreateDevice store them.
         /// </summary>
         public uint hDevice;
         public uint hAdapter;

         /// <summary>
         /// Each field holds the masked bit itself rather than 0 or 1; for example DisplaySupported
         /// is 2 when set.
         /// </summary>
         public struct FeaturesStruct
         {
            public uint RenderSupported;
            public uint DisplaySupported;
            public uint SoftwareDevice;
            public uint PostDevice;
            
            public uint HybridDiscrete;
            public uint HybridIntegrated;
            
            public uint IndirectDisplayDevice;
            public uint Paravirtualized;
            public uint ACGSupported;
            public uint SupportSetTimingsFromVidPn;
            public uint Detachable;
            public uint ComputeOnly;
            public uint Prototype;
         }

         /// <summary>
         /// flags overlays only the first 4 bytes of features, so it reads the same word as
         /// features.RenderSupported.
         /// </summary>
         [StructLayout(LayoutKind.Explicit)]
         public struct FeaturesUnion
         {
            [FieldOffset(0)]
            public uint flags;
            [FieldOffset(0)]
            public FeaturesStruct features;
         }
      }

      /// <summary>
      /// Copies of this struct share the same Devices list, so list writes made through one copy
      /// are visible through the others, but a change to SelectedAdapter is not.
      /// </summary>
      public struct ToolState
      {
         public int SelectedAdapter;
         public List<PciDeviceData> Devices;
      }
      #endregion

      /// <summary>
      /// Sends the FWU QUERY_ACTIVE_CTX_COUNT escape to the selected adapter and returns the
      /// driver's count. It returns 0 when the escape status is non-zero and -1 when an exception
      /// is caught. InitializeEscapeInterface must already have stored hAdapter for
      /// SelectedAdapter.
      /// </summary>
      public static int GetNumberOfGscContexts(ToolState pState)
      {
         try
         {
            GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_COUNT_DATA pGscEscapeData = new();
            // The struct is 24 bytes, so 24 bytes travel to the driver.
            var allocSize = (uint)Marshal.SizeOf(pGscEscapeData);
            pGscEscapeData.Common.Header.EscapeCode =GFX_ESCAPE_CODE_T.GFX_ESCAPE_FWU;
            pGscEscapeData.Common.EscapeCode = GFX_ESCAPE_FWU_CODE.GFX_ESCAPE_CODE_FWU_QUERY_ACTIVE_CTX_COUNT;
            // The header's Size counts only the bytes after the 16-byte header: 24 − 16 = 8.
            pGscEscapeData.Common.Header.Size = allocSize - (uint)Marshal.SizeOf(pGscEscapeData.Common.Header);

            // The sizes match here, so KmEscapeGeneric takes the plain GetByteArray and
            // GetStructure path and writes the driver's reply back into pGscEscapeData.
            int res = KmEscapeGeneric(ref pState, ref pGscEscapeData, allocSize);
            if (res == 0)
            {
               return (int)pGscEscapeData.ActiveContextCount;
            }

            return 0;
         }
         catch (Exception e)
         {
            Logger.Exception(e, "Something went wrong getting number of GSC active context");
         }

         return -1;
      }
      /// <summary>
      /// Sends the QUERY_ACTIVE_CTX_INFO escape with room for numberOfCxts records, then converts
      /// each record the driver filled into a GscContextInfo. It returns an empty list when an
      /// exception is caught.
      /// </summary>
      public static List<GscContextInfo> GetGscContextInfo(ToolState pState, int numberOfCxts)
      {
         var gscContextInfos = new List<GscContextInfo>();
         try
         {
            // The buffer is the fixed part without the trailing pointer field, plus the inline
            // records. In a 64-bit process with 2 contexts that is 32 + 524 × 2 − 8 = 1072 bytes.
            var escapeDataStore = (Marshal.SizeOf(typeof(GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_INFO_DATA)) +
                                     Marshal.SizeOf(typeof(GFX_ESCAPE_FWU_ACTIVE_CTX_REC)) * numberOfCxts) - IntPtr.Size;

            /* Query Active Context Info */
            GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_INFO_DATA pGscEscapeData = new();
            pGscEscapeData.Common.Header.EscapeCode = GFX_ESCAPE_CODE_T.GFX_ESCAPE_FWU;
            pGscEscapeData.Common.EscapeCode = GFX_ESCAPE_FWU_CODE.GFX_ESCAPE_CODE_FWU_QUERY_ACTIVE_CTX_INFO;
            // As in the count query, Size excludes the 16-byte header; for the 1072-byte example
            // it is 1056.
            pGscEscapeData.Common.Header.Size = (uint)(escapeDataStore - Marshal.SizeOf(pGscEscapeData.Common.Header));

            D3DKMT_ESCAPE kmEscape = new D3DKMT_ESCAPE();
            // Uses the handle stored by KmOpenAdapter; an out-of-range SelectedAdapter throws
            // here, and the exception is caught below.
            kmEscape.hAdapter = pState.Devices[pState.SelectedAdapter].hAdapter;
            kmEscape.Type = D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE;
            kmEscape.PrivateDriverDataSize = (uint)escapeDataStore;
            // The struct's bytes fill the front of the array; the rest of the escapeDataStore
            // bytes are space for the driver to write records into.
            var byteStructure = GetByteArrayWithSpecifiedSize(pGscEscapeData, escapeDataStore);
            // Math.Max keeps the block at least as large as the full struct, so PtrToStructure
            // below stays inside it even when numberOfCxts is 0 (24 bytes against 32).
            IntPtr uPtr = Marshal.AllocHGlobal(Math.Max(escapeDataStore, Marshal.SizeOf(typeof(GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_INFO_DATA))));
            try
            {
               Marshal.Copy(byteStructure, 0, uPtr, (int)kmEscape.PrivateDriverDataSize);
               kmEscape.pPrivateDriverData = uPtr;
               D3DKMTEscape(ref kmEscape);

               
               // Rereads the fixed part to get RecordsFilled as written by the driver.
               pGscEscapeData = Marshal.PtrToStructure<GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_INFO_DATA>(uPtr);
               // Records start right after RecordsFilled, at 32 − 8 = 24 bytes in a 64-bit
               // process, because the pointer field stands for the start of the inline array.
               int headerSize = Marshal.SizeOf(typeof(GFX_ESCAPE_FWU_QUERY_ACTIVE_CTX_INFO_DATA)) - IntPtr.Size;
               
               int contextSize = Marshal.SizeOf(typeof(GFX_ESCAPE_FWU_ACTIVE_CTX_REC));
               IntPtr ptr = uPtr;
               ptr += headerSize;
               // The record count comes from the driver's RecordsFilled, not from numberOfCxts;
               // record k starts at offset 24 + 524k.
               for (int i = 0; i < pGscEscapeData.RecordsFilled; i++)
               {
                  GFX_ESCAPE_FWU_ACTIVE_CTX_REC gscContextRecord = Marshal.PtrToStructure<GFX_ESCAPE_FWU_ACTIVE_CTX_REC>(ptr);
                  GscContextInfo gscContextInfo = new GscContextInfo(){ ProcessId = gscContextRecord.ProcessId,
                     ProcessName = new string(gscContextRecord.ProcessName)};
                  gscContextInfos.Add(gscContextInfo);
                  ptr += contextSize;
               }

            }
            finally
            {
               Marshal.FreeHGlobal(uPtr);
            }

            return gscContextInfos;
         }
         catch (Exception e)
         {
            Logger.Exception(e, "Something went wrong while getting information about GSC context");
         }
         // Reached only after a caught exception; the normal path returns inside the try block.
         return new List<GscContextInfo>();
      }
      
      /// <summary>
      /// Opens the selected adapter, then creates a device on it. The order matters because
      /// KmCreateDevice refuses an adapter not marked is_open. It returns 0 on success and -1 on
      /// any failure, since ThrowIfNotOk turns a bad result into an exception that is caught and
      /// logged here.
      /// </summary>
      public static int InitializeEscapeInterface(ref ToolState pState)
      {
         try
         {
            // Setting up kernel mode interface
            int ret = KmOpenAdapter(ref pState, pState.SelectedAdapter);
            ThrowIfNotOk(ret == 0, ret, $"Failed to open selected adapter {pState.SelectedAdapter}\n");
            ret = KmCreateDevice(ref pState, pState.SelectedAdapter);
            ThrowIfNotOk(ret == 0, ret, $"Failed to create device for selected adapter {pState.SelectedAdapter}\n");

            return 0;
         }
         catch (Exception e)
         {
            Logger.Exception(e, "Something went wrong while initializing escape interface.");
         }
         return -1;
      }

      /// <summary>
      /// Builds a fresh ToolState listing every enumerated adapter that opens, answers all queries
      /// and has the matching vendor ID. SelectedAdapter is left at 0, and null is returned when an
      /// exception escapes the loop.
      /// </summary>
      public static ToolState? KmQueryDevices()
      {
         ToolState pState = new ToolState() { Devices = new List<PciDeviceData>()};
         try
         {
            D3DKMT_ENUMADAPTERS enumAdapters = new D3DKMT_ENUMADAPTERS();
            D3DKMTEnumAdapters(ref enumAdapters);
            for (int i = 0; i < (int)enumAdapters.NumAdapters; ++i)
            {
               D3DKMT_OPENADAPTERFROMLUID openAdapterFromLuid = new();
               openAdapterFromLuid.hAdapter = enumAdapters.Adapters[i].hAdapter;
               openAdapterFromLuid.AdapterLuid = enumAdapters.Adapters[i].AdapterLuid;
               // Each enumerated entry is reopened by LUID to obtain a separate handle for the
               // queries; an adapter that fails to open is logged and skipped.
               NTSTATUS ret = D3DKMTOpenAdapterFromLuid(ref openAdapterFromLuid);
               if (ret != NTSTATUS.Code.STATUS_SUCCESS)
               {
                  Logger.Error($"Failed to open 0x{openAdapterFromLuid.AdapterLuid.HighPart:x}{openAdapterFromLuid.AdapterLuid.LowPart:x08}, skipping.");
                  continue;
               }

               // The returned status is not used, so an adapter whose queries fail, or whose
               // vendor ID does not match, is simply absent from Devices.
               QueryAdapterInfoFromLuid(ref enumAdapters, ref openAdapterFromLuid, ref pState.Devices);

               // Both the handle from the enumeration and the one from the reopen are released, so
               // no handle from this pass stays open; KmOpenAdapter opens the adapter again later.
               D3DKMT_CLOSEADAPTER closeAdapter = new D3DKMT_CLOSEADAPTER();
               closeAdapter.hAdapter = enumAdapters.Adapters[i].hAdapter;
               D3DKMTCloseAdapter(ref closeAdapter);
               closeAdapter.hAdapter = openAdapterFromLuid.hAdapter;
               D3DKMTCloseAdapter(ref closeAdapter);
            }

            return pState;
         }
         catch (Exception e)
         {
            Logger.Exception(e, "Something went wrong while quering devices using D3DKMTEnumAdapters.");
         }

         return null;
      }

      /// <summary>
      /// Raw form: the caller owns the buffer and its size, and the result is written straight into
      /// that memory.
      /// </summary>
      private static NTSTATUS QueryAdapterInfo(uint hAdapter, KMTQUERYADAPTERINFOTYPE Type, nint pPrivateData, uint PrivateDataSize)
      {
         D3DKMT_QUERYADAPTERINFO kmtAdapterQueryInfo = new D3DKMT_QUERYADAPTERINFO();
         kmtAdapterQueryInfo.Type = Type;
         kmtAdapterQueryInfo.hAdapter = hAdapter;
         kmtAdapterQueryInfo.pPrivateDriverData = pPrivateData;
         kmtAdapterQueryInfo.PrivateDriverDataSize = PrivateDataSize;
         return D3DKMTQueryAdapterInfo(ref kmtAdapterQueryInfo);
      }

      /// <summary>
      /// Marshals pDataStorage into an unmanaged buffer of exactly sizeof(T), runs the query, and
      /// reads the buffer back into pDataStorage. For Guid that buffer is 16 bytes.
      /// </summary>
      private static NTSTATUS QueryAdapterInfo<T>(uint hAdapter, KMTQUERYADAPTERINFOTYPE type, ref T pDataStorage)
      {
         NTSTATUS status;
         D3DKMT_QUERYADAPTERINFO kmtAdapterQueryInfo = new D3DKMT_QUERYADAPTERINFO();
         kmtAdapterQueryInfo.hAdapter = hAdapter;
         kmtAdapterQueryInfo.Type = type;
         kmtAdapterQueryInfo.PrivateDriverDataSize = (uint)Marshal.SizeOf<T>();
         // The caller's current value seeds the buffer, so input fields such as
         // PhysicalAdapterIndex reach the kernel.
         var byteStructure = GetByteArray(pDataStorage);

         IntPtr uPtr = Marshal.AllocHGlobal((int)kmtAdapterQueryInfo.PrivateDriverDataSize);
         try
         {
            Marshal.Copy(byteStructure , 0, uPtr,(int)kmtAdapterQueryInfo.PrivateDriverDataSize);
            kmtAdapterQueryInfo.pPrivateDriverData = uPtr;
            status = D3DKMTQueryAdapterInfo(ref kmtAdapterQueryInfo);
            if (status == NTSTATUS.Code.STATUS_SUCCESS)
            {
               pDataStorage = Marshal.PtrToStructure<T>(uPtr);
            }

            // This second read happens whatever the status, so after a failed query pDataStorage
            // holds whatever the buffer contains after the call.
            Marshal.Copy(uPtr, byteStructure, 0, (int)kmtAdapterQueryInfo.PrivateDriverDataSize);
            pDataStorage = GetStructure<T>(byteStructure);
         }
         finally
         {
            Marshal.FreeHGlobal(uPtr);
         }
         return status;
      }

      /// <summary>
      /// Runs a fixed chain of queries on an already opened handle and returns the first
      /// non-success status. If every query succeeds and the vendor matches, it appends one
      /// PciDeviceData to pDevices; a vendor mismatch still returns success without appending.
      /// </summary>
      private static uint QueryAdapterInfoFromLuid(ref D3DKMT_ENUMADAPTERS pEnumAdapters, ref D3DKMT_OPENADAPTERFROMLUID pLuid, ref List<PciDeviceData> pDevices)
      {
         uint status;

         D3DKMT_ADAPTERREGISTRYINFO adapterRegistryInfo = new D3DKMT_ADAPTERREGISTRYINFO();
         status = (uint)QueryAdapterInfo<D3DKMT_ADAPTERREGISTRYINFO>(
            pLuid.hAdapter,
            KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_ADAPTERREGISTRYINFO,
            ref adapterRegistryInfo);
         if (status != STATUS_SUCCESS)
         {
            return status;
         }

         D3DKMT_ADAPTERADDRESS adapterAddress = new D3DKMT_ADAPTERADDRESS();
         status = (uint)QueryAdapterInfo<D3DKMT_ADAPTERADDRESS>(
            pLuid.hAdapter,
            KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_ADAPTERADDRESS,
            ref adapterAddress);
         if (status != STATUS_SUCCESS)
         {
            return status;
         }

         Guid gpu_guid = new Guid();
         status = (uint)QueryAdapterInfo<Guid>(
            pLuid.hAdapter,
            KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_ADAPTERGUID,
            ref gpu_guid);
         if (status != STATUS_SUCCESS)
         {
            return status;
         }

         D3DKMT_SEGMENTSIZEINFO segmentSizeInfo = new D3DKMT_SEGMENTSIZEINFO();
         status = (uint)QueryAdapterInfo<D3DKMT_SEGMENTSIZEINFO>(
            pLuid.hAdapter,
            KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_GETSEGMENTSIZE,
            ref segmentSizeInfo);

         if (status != STATUS_SUCCESS)
         {
            return status;
         }

         D3DKMT_ADAPTERTYPE adapterType = new D3DKMT_ADAPTERTYPE();
         status = (uint)QueryAdapterInfo<D3DKMT_ADAPTERTYPE>(
            pLuid.hAdapter,
            KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_ADAPTERTYPE,
            ref adapterType);
         if (status != STATUS_SUCCESS)
         {
            return status;
         }

         D3DKMT_PHYSICAL_ADAPTER_COUNT physicalAdapterCount = new D3DKMT_PHYSICAL_ADAPTER_COUNT();
         status = (uint)QueryAdapterInfo<D3DKMT_PHYSICAL_ADAPTER_COUNT>(
            pLuid.hAdapter,
            KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_PHYSICALADAPTERCOUNT,
            ref physicalAdapterCount);
         if (status != STATUS_SUCCESS)
         {
            return status;
         }

         D3DKMT_QUERY_DEVICE_IDS queryDeviceInfo = new D3DKMT_QUERY_DEVICE_IDS();
         queryDeviceInfo.DeviceIds = new D3DKMT_DEVICE_IDS();
         // Tries physical adapter indices 0, 1, … up to the enumeration count and stops at the
         // first index whose device-ID query succeeds. If none succeeds, status keeps the last
         // failure and the method returns it below.
         for (uint i = 0; i < pEnumAdapters.NumAdapters; ++i)
         {
            queryDeviceInfo.PhysicalAdapterIndex = i;
            status = (uint)QueryAdapterInfo<D3DKMT_QUERY_DEVICE_IDS>(
               pLuid.hAdapter,
               KMTQUERYADAPTERINFOTYPE.KMTQAITYPE_PHYSICALADAPTERDEVICEIDS,
               ref queryDeviceInfo);
            if (status == STATUS_SUCCESS)
            {
               break;
            }
         }

         if (status != STATUS_SUCCESS)
         {
            return status;
         }

         // Adapters from other vendors end here with success and nothing added.
         if (queryDeviceInfo.DeviceIds.VendorID != PCI_DEV_VENDOR_INTEL)
         {
            return STATUS_SUCCESS;
         }

         // Each feature field keeps its masked bit: flag word 0x3 gives RenderSupported 1 and
         // DisplaySupported 2. In a 32-bit process new UIntPtr throws OverflowException for sizes
         // above 4 GiB; the exception propagates up to KmQueryDevices, which logs it and returns
         // null.
         PciDeviceData pciDeviceInfo = new()
         {
            vendor_id = (ushort)queryDeviceInfo.DeviceIds.VendorID,
            dev_id = (ushort)queryDeviceInfo.DeviceIds.DeviceID,
            address  = new AddressData()
            {
               bus = adapterAddress.BusNumber,
               device = adapterAddress.DeviceNumber,
               function = adapterAddress.FunctionNumber
            },
            adapter_name = adapterRegistryInfo.AdapterString,
            bios_name = adapterRegistryInfo.BiosString,
            dac_type = adapterRegistryInfo.DacType,
            chip_type = adapterRegistryInfo.ChipType,
            memory = new MemoryData()
            {
               dedicated_video_memory_size = new UIntPtr(segmentSizeInfo.DedicatedVideoMemorySize),
               dedicated_system_memory_size = new UIntPtr(segmentSizeInfo.DedicatedSystemMemorySize),
               shared_system_memory_size = new UIntPtr(segmentSizeInfo.SharedSystemMemorySize)
            },
            features = new PciDeviceData.FeaturesUnion()
            {
               features = new PciDeviceData.FeaturesStruct()
               {
                  RenderSupported = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.RenderSupported),
                  DisplaySupported = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.DisplaySupported),
                  SoftwareDevice = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.SoftwareDevice),
                  PostDevice = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.PostDevice),
                  HybridDiscrete = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.HybridDiscrete),
                  HybridIntegrated = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.HybridIntegrated),
                  IndirectDisplayDevice = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.IndirectDisplayDevice),
                  Paravirtualized = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.Paravirtualized),
                  ACGSupported = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.ACGSupported),
                  SupportSetTimingsFromVidPn = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.SupportSetTimingsFromVidPn),
                  Detachable = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.Detachable),
                  ComputeOnly = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.ComputeOnly),
                  Prototype = (adapterType.Flags.Value & (uint)D3DKMT_ADAPTERTYPE_FLAGS.Prototype)
               }
            },
            luid = (pLuid.AdapterLuid),
            is_open = false
         };
         pDevices.Add(pciDeviceInfo);
         return STATUS_SUCCESS;
      }

      /// <summary>
      /// Turns a false condition into an exception. ret appears in the text only where message
      /// contains a {0} placeholder for string.Format, and stray braces in message would make
      /// Format throw.
      /// </summary>
      private static void ThrowIfNotOk(bool condition, int ret, string message)
      {
         if (!condition)
         {
            throw new Exception(string.Format(message, ret));
         }
      }


      /// <summary>
      /// Opens the adapter at index and stores its handle in the list entry. It returns 0 right
      /// away if the entry is already open, and -EINVAL for the sentinel index or when no
      /// enumerated LUID matches and opens.
      /// </summary>
      private static int KmOpenAdapter(ref ToolState pState, int index)
      {
         if (index == WIN_PCI_ADAPTER_INVALID)
         {
            return -EINVAL;
         }

         var device = pState.Devices[index];
         if (device.is_open)
         {
            return 0;
         }
         // Enumerates again because KmQueryDevices closed every handle it opened, so the stored
         // LUID is the only link back to the adapter.
         D3DKMT_ENUMADAPTERS enumAdapters = new D3DKMT_ENUMADAPTERS();
         D3DKMTEnumAdapters(ref enumAdapters);

         bool openAdapter = false;
         for (uint i = 0; i < enumAdapters.NumAdapters; ++i)
         {
            // The saved luid is compared half by half against each enumerated adapter.
            if (enumAdapters.Adapters[i].AdapterLuid.LowPart == device.luid.LowPart &&
                enumAdapters.Adapters[i].AdapterLuid.HighPart == device.luid.HighPart)
            {
               D3DKMT_OPENADAPTERFROMLUID windowsKmOpenAdapter = new D3DKMT_OPENADAPTERFROMLUID();
               windowsKmOpenAdapter.hAdapter = enumAdapters.Adapters[i].hAdapter;
               windowsKmOpenAdapter.AdapterLuid = enumAdapters.Adapters[i].AdapterLuid;
               var ret = D3DKMTOpenAdapterFromLuid(ref windowsKmOpenAdapter);
               if (ret == NTSTATUS.Code.STATUS_SUCCESS)
               {
                  openAdapter = true;
                  device.is_open = true;
                  device.hAdapter = windowsKmOpenAdapter.hAdapter;
                  // device is a copy of the struct, so without this write the list entry would
                  // stay closed and KmCreateDevice would reject it.
                  pState.Devices[index] = device;           // set back the information
                  break;
               }
            }
         }
         // Releases every enumeration handle, matched or not; the handle kept in the list comes
         // from the separate OpenAdapterFromLuid call.
         for (uint i = 0; i < enumAdapters.NumAdapters; ++i)
         {
            D3DKMT_CLOSEADAPTER closeAdapter = new D3DKMT_CLOSEADAPTER() { hAdapter = enumAdapters.Adapters[i].hAdapter };
            D3DKMTCloseAdapter(ref closeAdapter);
         }

         if (!openAdapter)
         {
            return -EINVAL;
         }
         
         return 0;
      }


      /// <summary>
      /// Creates a device on an adapter that KmOpenAdapter has already opened and stores its handle
      /// in the list entry. It returns -EINVAL for the sentinel index, an unopened entry or a
      /// failed create.
      /// </summary>
      private static int KmCreateDevice(ref ToolState pState, int index)
      {
         if (index == WIN_PCI_ADAPTER_INVALID)
         {
            return -EINVAL;
         }
         
         var device = pState.Devices[index];
         if (!device.is_open)
         {
            return -EINVAL;
         }

         D3DKMT_CREATEDEVICE createDevice = new D3DKMT_CREATEDEVICE();
         createDevice.hAdapter = device.hAdapter;
         createDevice.Flags = new D3DKMT_CREATEDEVICEFLAGS() { LegacyMode = 0 };

         NTSTATUS status = D3DKMTCreateDevice(ref createDevice);
         if (status != NTSTATUS.Code.STATUS_SUCCESS)
         {
            return -EINVAL;
         }
         device.hDevice = createDevice.hDevice;
         pState.Devices[index] = device;           // set back the information
         return 0;
      }

     
      /// <summary>
      /// Sends pGscEscapeData as a driver-private escape on the selected adapter, overwrites it
      /// with the reply, and returns the NTSTATUS as an int, where 0 means success. escapeDataSize
      /// bytes are exchanged; the struct's marshalled size decides which conversion helpers are
      /// used.
      /// </summary>
      private static int KmEscapeGeneric<T>(ref ToolState pState, ref T pGscEscapeData, uint escapeDataSize)
      {
         D3DKMT_ESCAPE kmEscape = new D3DKMT_ESCAPE();
         kmEscape.hAdapter = pState.Devices[pState.SelectedAdapter].hAdapter;
         kmEscape.Type = D3DKMT_ESCAPETYPE.D3DKMT_ESCAPE_DRIVERPRIVATE; // using KM escape interface.
         kmEscape.PrivateDriverDataSize = escapeDataSize;

         // When the sizes match, the exact-size helpers are used; otherwise the array is cut or
         // extended to escapeDataSize.
         var byteStructure = Marshal.SizeOf(pGscEscapeData) == escapeDataSize ? GetByteArray(pGscEscapeData) :
            GetByteArrayWithSpecifiedSize(pGscEscapeData, (int)escapeDataSize);
         IntPtr uPtr = Marshal.AllocHGlobal((int)kmEscape.PrivateDriverDataSize);
         try
         {
            Marshal.Copy(byteStructure, 0, uPtr, (int)kmEscape.PrivateDriverDataSize);
            kmEscape.pPrivateDriverData = uPtr;
            NTSTATUS status = D3DKMTEscape(ref kmEscape);

            // The reply is copied back even when the escape fails, so pGscEscapeData then reflects
            // whatever the buffer holds.
            Marshal.Copy(uPtr, byteStructure, 0, (int)kmEscape.PrivateDriverDataSize);
            pGscEscapeData = Marshal.SizeOf(pGscEscapeData) == escapeDataSize ?
               GetStructure<T>(byteStructure) :
               GetStructureWithSpecifiedSize<T>(byteStructure, (int)escapeDataSize);
            
            return (int)status;
         }
         finally
         {
            Marshal.FreeHGlobal(uPtr);
         }
      }
      
      /// <summary>
      /// Rebuilds a T from the first sizeof(T) bytes of rawData through an unmanaged block. Any
      /// exception, including rawData being too short, is logged and default(T) is returned.
      /// </summary>
      private static T GetStructure<T>(byte[] rawData)
      {
         IntPtr ptr = IntPtr.Zero;
         try
         {
            int size = Marshal.SizeOf(typeof(T));
            ptr = Marshal.AllocHGlobal(size);
            Marshal.Copy(rawData, 0, ptr, size);

            T structObj = (T)Marshal.PtrToStructure(ptr, typeof(T));
            // Freed before returning; the catch frees the block only if an exception came first.
            Marshal.FreeHGlobal(ptr);
            return structObj;
         }
         catch (Exception e)
         {
            if (ptr != IntPtr.Zero)
            {
               Marshal.FreeHGlobal(ptr);
            }

            Logger.Exception(e, "Something went wrong while getting structure of " + typeof(T).Name);
         }

         return default;
      }
      /// <summary>
      /// Same round trip as GetStructure, but copies rawSize bytes into the block instead of
      /// sizeof(T). Failures are logged and default(T) is returned.
      /// </summary>
      private static T GetStructureWithSpecifiedSize<T>(byte[] rawData, int rawSize)
      {
         IntPtr ptr = IntPtr.Zero;
         try
         {
            ptr = Marshal.AllocHGlobal(rawSize);
            Marshal.Copy(rawData, 0, ptr, rawSize);

            T structObj = (T)Marshal.PtrToStructure(ptr, typeof(T));
            Marshal.FreeHGlobal(ptr);

            return structObj;
         }
         catch (Exception e)
         {
            if (ptr != IntPtr.Zero)
            {
               Marshal.FreeHGlobal(ptr);
            }

            Logger.Exception(e, "Something went wrong while getting byte array for " + typeof(T).Name);
            return default;
         }
      }
      /// <summary>
      /// Marshals item into an unmanaged block of sizeof(T) bytes and returns a managed copy of
      /// those bytes. On failure it logs and returns a one-byte array rather than null.
      /// </summary>
      private static byte[] GetByteArray<T>(T item)
      {
         IntPtr ptr = IntPtr.Zero;
         try
         {
            int size = Marshal.SizeOf(typeof(T));
            ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(item, ptr, true);
            byte[] byteArr = new byte[size];
            Marshal.Copy(ptr, byteArr, 0, size);

            Marshal.FreeHGlobal(ptr);

            return byteArr;
         }
         catch (Exception e)
         {
            if (ptr != IntPtr.Zero)
            {
               Marshal.FreeHGlobal(ptr);
            }
            Logger.Exception(e, "Something went wrong while getting byte array for " + typeof(T).Name);
            return new byte[1];
         }
      }
      /// <summary>
      /// Like GetByteArray, but the result is rawSize bytes long, so it can be shorter or longer
      /// than the struct. Only the first sizeof(T) bytes are written by StructureToPtr.
      /// </summary>
      private static byte[] GetByteArrayWithSpecifiedSize<T>(T item, int rawSize)
      {
         IntPtr ptr = IntPtr.Zero;
         try
         {
            // Math.Max makes the block big enough for both the full struct and the rawSize bytes
            // copied out, so a rawSize smaller than the struct still fits.
            ptr = Marshal.AllocHGlobal(Math.Max(rawSize, Marshal.SizeOf(typeof(T))));
            Marshal.StructureToPtr(item, ptr, true);
            byte[] byteArr = new byte[rawSize];
            Marshal.Copy(ptr, byteArr, 0, rawSize);

            Marshal.FreeHGlobal(ptr);

            return byteArr;
         }
         catch (Exception e)
         {
            if (ptr != IntPtr.Zero)
            {
               Marshal.FreeHGlobal(ptr);
            }
            Logger.Exception(e, "Something went wrong while getting byte array with specified size for " + typeof(T).Name);
            // One-byte failure result, the same as GetByteArray's.
            return new byte[1];

         }
      }
   }
}
