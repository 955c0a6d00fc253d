/*
 * A sealed entry type whose four constructors add no logic, each passing its arguments to the
 * matching base constructor.
 */
namespace Archiving
{
	internal sealed class TarHandler : IEntry
	{
		public TarHandler() 
		{}

		public TarHandler(string name) : base(name) 
		{}

		public TarHandler(string name, string path) : base(name, path) 
		{}

		public TarHandler(string name, StreamWrapper stream ) : base(name, stream) 
		{}
	}
}
