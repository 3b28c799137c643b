// Stand-in for the library that loads the plug-ins: only the members the plug-ins and the example call.
namespace Telerik.NetworkConnections
{
    public sealed class NetworkConnectionFullName
    {
        private readonly string technology;
        private readonly string name;

        public NetworkConnectionFullName(string technology, string name)
        {
            this.technology = technology;
            this.name = name;
        }

        public override string ToString() => $"{this.technology}/{this.name}";
    }
}
