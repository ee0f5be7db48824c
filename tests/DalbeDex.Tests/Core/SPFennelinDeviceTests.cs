/*
 * Drives an SP_FENNELIN_DEVICE through ModulesWithoutUI against the full-duplex device of the
 * StandInDevices fixture, which xUnit starts once for the class. xUnit builds a new instance for
 * each test, so each test opens its own SP_CONN_UART on the Full port path, wraps it in a device
 * and connects it, and Dispose disconnects it. Cache calls finish in the background. The tests
 * wait for their ON_PUSH or ON_PULL event, whose recorded argument is 0 on success and -1 on
 * failure.
 */
using System;
using DalbeDex.Core.Modules._Experemental.Blocks.Args;
using DalbeDex.Core.Modules._Experemental.Caches;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Connections.Objects;
using DalbeDex.Core.Modules._Experemental.Fennelin.Objects;
using DalbeDex.Tests.Providers;
using Xunit;

namespace DalbeDex.Tests.Core
{
    /// <summary>
    /// A script's SP_FENNELIN_DEVICE over an SP_CONN_UART, against the stand-in device.
    /// </summary>
    public class SPFennelinDeviceTests : IClassFixture<StandInDevices>, IDisposable
    {
        private readonly ModulesWithoutUI _sp = new ModulesWithoutUI();
        private readonly SP_FENNELIN_DEVICE _device;

        public SPFennelinDeviceTests(StandInDevices devices)
        {
            var uart = _sp.Create<SP_CONN_UART>(_sp.SPConnModule.SPConnUartType, "Port", devices.Full);
            _device = _sp.Create<SP_FENNELIN_DEVICE>(_sp.Fennelin.SPDeviceType, "Connection", uart);
            _sp.SPConnModule.Connect(_device);
        }

        public void Dispose()
        {
            _sp.SPConnModule.Disconnect(_device);
        }

        [Fact]
        public void RegionPushThenPull_CarryAValueToTheDeviceAndBackIntoAnotherRegion()
        {
            // Two separate region objects with the same number, address and size: the value is
            // written into one and read back from the other.
            var written = _sp.Create<SP_FENNELIN_REGION>(_sp.Fennelin.SPRegionType, "Device", _device, "Number", 3L, "StartAddress", 16L, "Size", 8L);
            var read = _sp.Create<SP_FENNELIN_REGION>(_sp.Fennelin.SPRegionType, "Device", _device, "Number", 3L, "StartAddress", 16L, "Size", 8L);

            _sp.SPBlockModule.Write(written, new SPBlockWriteArgs { Offset = 2, Type = _sp.SPModule.SPUint32Type, Value = 0xDEADBEEFL });
            _sp.Cache.Push(written);
            // Waiting for the push event before pulling keeps the pull from reading the device
            // before the value has reached it.
            ModulesWithoutUI.WaitFor(() => _sp.Events(SPCacheModule.ON_PUSH).Length == 1);
            _sp.Cache.Pull(read);
            ModulesWithoutUI.WaitFor(() => _sp.Events(SPCacheModule.ON_PULL).Length == 1);

            Assert.Equal(new object[] { 0 }, _sp.Events(SPCacheModule.ON_PUSH));
            Assert.Equal(new object[] { 0 }, _sp.Events(SPCacheModule.ON_PULL));
            Assert.Equal(0xDEADBEEFL, Convert.ToInt64(_sp.SPBlockModule.Read(read, new SPBlockReadArgs { Offset = 2, Type = _sp.SPModule.SPUint32Type })));
        }

        [Fact]
        public void Pull_PastTheDevicesMemory_CallsBackWithAnErrorAndLeavesTheRegionInvalid()
        {
            // 4090 plus 16 runs past the 4096 bytes the Full device has for a region, so the pull
            // has to fail.
            var region = _sp.Create<SP_FENNELIN_REGION>(_sp.Fennelin.SPRegionType, "Device", _device, "Number", 1L, "StartAddress", 4090L, "Size", 16L);

            _sp.Cache.Pull(region);
            ModulesWithoutUI.WaitFor(() => _sp.Events(SPCacheModule.ON_PULL).Length == 1);

            Assert.Equal(new object[] { -1 }, _sp.Events(SPCacheModule.ON_PULL));
            Assert.True(_sp.Cache.State(region, new SPSegment(0, 16), SPCacheModule.INVALIDATED));
        }
    }
}
