// Stand-in for the maker's platform (Cloud.Public.DataAccess.system): the bill types the
// platform numbers (DASystemFormBill.GetID).
namespace Cloud.Public.DataAccess.system
{
    /// <summary>
    /// A bill type, as the platform's bill numbering knows it.
    /// </summary>
    public enum EnumFormType
    {
        /// <summary>A sales bill.</summary>
        销售开单 = 1,
        /// <summary>A box (u_tmbox).</summary>
        TmBox = 2
    }
}
