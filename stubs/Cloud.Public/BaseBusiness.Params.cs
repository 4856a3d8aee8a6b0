// Stand-in for the maker's platform (Cloud.Public): a business class made by another one, with
// the caller's request (new BLxxx(self.Params)), takes that request as its own.
namespace Cloud.Public
{
    public abstract partial class BaseBusiness
    {
        /// <summary>The request of the call (the same as self.Params).</summary>
        public CloudParamEntity Params
        {
            get { return self.Params; }
            set { self.Params = value; }
        }
    }
}
