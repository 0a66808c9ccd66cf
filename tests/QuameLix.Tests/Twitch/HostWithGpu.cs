using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using BriviRa.Quamelix.AddinFramework;
using QuameLix.CommonUtils.GPU;

namespace QuameLix.Tests.Twitch
{
    /// <summary>
    /// The broadcaster stand-in seen through IAddinHost, except that "getgpulist" lists one NVIDIA
    /// adapter (the stand-in machine has none to enumerate).
    /// </summary>
    internal sealed class HostWithGpu : RealProxy
    {
        private readonly IAddinHost host;

        private HostWithGpu(IAddinHost host) : base(typeof(IAddinHost))
        {
            this.host = host;
        }

        public static IAddinHost Wrap(IAddinHost host)
        {
            return (IAddinHost)new HostWithGpu(host).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            // Only the first argument is checked. Every other call, and every other CallFunction2
            // name, goes to the wrapped host.
            if (call.MethodName == "CallFunction2" && call.InArgs.Length > 0 && "getgpulist".Equals(call.InArgs[0]))
            {
                var gpus = new List<GraphicsAdapterEnumItem>
                {
                    new GraphicsAdapterEnumItem
                    {
                        // Memory figures are in bytes: 12UL << 30 is 12 × 1,073,741,824 =
                        // 12,884,901,888.
                        Description = "NVIDIA GeForce RTX 4070", DriverVersion = "32.0.15.6094", VendorId = 0x10DE, DeviceId = 0x2786,
                        DedicatedVideoMemory = 12UL << 30, SharedSystemMemory = 16UL << 30, AdapterLuid = 0x1234, DevicePath = @"\\?\PCI#VEN_10DE", HwSchEnabled = 1,
                    },
                };
                return new ReturnMessage(gpus, null, 0, call.LogicalCallContext, call);
            }
            try
            {
                // Args are passed back as out arguments, so ref or out values set by the host
                // reach the caller.
                object result = call.MethodBase.Invoke(host, call.Args);
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // The reflection wrapper is removed so callers see the host's own exception.
                return new ReturnMessage(ex.InnerException, call);
            }
        }
    }
}
