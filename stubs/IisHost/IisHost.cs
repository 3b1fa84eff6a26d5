// Stands in for IIS, which is not on these machines: it hosts the WCF services of a site folder
// the way IIS would, in an ASP.NET application domain whose configuration is the site's
// Web.config, at <base address>/<name>.svc for each .svc file, and gives each call the
// HttpContext that IIS gives it, so HostingEnvironment.MapPath answers the site's paths.
// Usage: mono IisHost.exe <site folder> [base address, default http://127.0.0.1:8080/]
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;

namespace IisHost
{
    public class Program : MarshalByRefObject
    {
        static void Main(string[] args)
        {
            string site = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            string address = args.Length > 1 ? args[1].TrimEnd('/') + "/" : "http://127.0.0.1:8080/";
            // The application domain loads this program's assembly from the site's bin/.
            File.Copy(typeof(Program).Assembly.Location, Path.Combine(site, "bin", "IisHost.exe"), true);
            var siteDomain = (Program)ApplicationHost.CreateApplicationHost(typeof(Program), "/", site);
            siteDomain.Open(address);
            Console.WriteLine("Listening on " + address + " for " + site);
            Thread.Sleep(Timeout.Infinite);
        }

        ServiceHost[] hosts;

        public void Open(string address)
        {
            string[] files = Directory.GetFiles(HttpRuntime.AppDomainAppPath, "*.svc");
            hosts = new ServiceHost[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                string service = Regex.Match(File.ReadAllText(files[i]), "Service=\"([^\"]+)\"").Groups[1].Value;
                hosts[i] = new ServiceHost(BuildManager.GetType(service, true), new Uri(address + Path.GetFileName(files[i])));
                // IIS gives each call a new instance of the service.
                hosts[i].Description.Behaviors.Find<ServiceBehaviorAttribute>().InstanceContextMode = InstanceContextMode.PerCall;
                foreach (ServiceEndpoint endpoint in hosts[i].Description.Endpoints)
                    endpoint.Behaviors.Add(new HostedCall());
                hosts[i].Open();
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>Gives each call a current HttpContext of the site, as IIS does.</summary>
    class HostedCall : IEndpointBehavior, IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", TextWriter.Null));
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
