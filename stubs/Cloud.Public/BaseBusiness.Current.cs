// Stand-in for the maker's platform (Cloud.Public): the call a business class belongs to. The
// gateway hands each call's context to the class it invokes; a business class that one creates
// with new (e.g. BLTminputInventory inside BLTmInputFormSub) works in that same call.
using System.Threading;

namespace Cloud.Public
{
    public abstract partial class BaseBusiness
    {
        private BusinessContext ownContext;
    }

    public partial class BusinessContext
    {
        private static readonly AsyncLocal<BusinessContext> current = new AsyncLocal<BusinessContext>();

        /// <summary>The context of the call running on this flow.</summary>
        public static BusinessContext Current { get { return current.Value; } set { current.Value = value; } }
    }
}
