// Stand-in for the maker's platform: namespaces the project's files name in a using directive
// but take no type from.
namespace Cloud.Public.Enum
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Domain.BusinessLogic
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Public.Utility
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Public.Interface
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Public.Extension
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Domain.BusinessLogic.business
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Domain.BusinessLogic.wholesale
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Public.Entity.domain
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Public.BusinessLogic.sms
{
    internal static class NamespaceMarker { }
}
