// Stand-in for the maker's platform: more namespaces the query files name in a using directive
// but take no type from.
namespace Cloud.Public.Domain.Core
{
    internal static class NamespaceMarker { }
}

namespace Cloud.Public.BusinessLogic.doc
{
    internal static class NamespaceMarker { }
}
