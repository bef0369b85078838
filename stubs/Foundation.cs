// A plain stand-in for the host that loads the plug-in, not the host itself: the interface of the
// objects in the host's data store, and the host's namespaces that the plug-in imports without
// needing a type from them (a namespace of a referenced assembly exists only with a type in it).
namespace torneTec.Common.Foundation.BasicDataStructureInterfaces {
	/// <summary>An object of the data store.</summary>
	public interface IObjectBase {
	}
}

namespace torneTec.Common.Foundation.FundamentalTypes { internal static class Namespace { } }
namespace torneTec.EIF.ObjectClasses { internal static class Namespace { } }
namespace torneTec.EIF.ObjectClasses.Attribute { internal static class Namespace { } }
namespace torneTec.EIF.Tools.Palladion.Occurrence { internal static class Namespace { } }
namespace TorneTec.Hbc.Data.Helpers { internal static class Namespace { } }
namespace TorneTec.Hbc.Data.IAccessorAccessExtensions { internal static class Namespace { } }
