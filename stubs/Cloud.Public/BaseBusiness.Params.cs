// Stand-in for the maker's platform (Cloud.Public): a business class made by another one, with
// the caller's request (new BLxxx(self.Params)), takes that request into its own context.
namespace Cloud.Public
{
    public abstract partial class BaseBusiness
    {
        /// <summary>A business class starts with an empty context; the gateway or its maker fills it.</summary>
        protected BaseBusiness()
        {
            self = new BusinessContext();
        }

        /// <summary>The request of the call (the same as self.Params).</summary>
        public CloudParamEntity Params
        {
            get { return self.Params; }
            set { self.Params = value; }
        }
    }

    public partial class BusinessContext
    {
        /// <summary>A context without a request yet; Params is set next.</summary>
        public BusinessContext() { }
    }
}
