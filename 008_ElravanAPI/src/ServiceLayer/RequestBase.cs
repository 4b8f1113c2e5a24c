/*
 * Base request types that add a Volume value to the inherited query string. RequestBase also
 * carries an API version that defaults to March_2020. ListRequestBase does the same for list
 * requests but has no Version property.
 */
using DorvaLix.CMS.API;
using Elravan.API.Data;

namespace Elravan.API.ServiceLayer
{
    public class RequestBase : ApiRequest, IRequestBase
    {
        public string Volume { get; set; }

        protected override void ToQueryStringInternal(ref System.Text.StringBuilder sb)
        {
            base.ToQueryStringInternal(ref sb);
            // Volume is appended after the base fields, so the query string keeps the inherited
            // values first.
            AppendQueryStringValue(ref sb, nameof(Volume), Volume);
        }

        /// <summary>
        /// The property is virtual so derived requests can default to another version, as
        /// SupplyEBookRequest does with VolH_2020.
        /// </summary>
        public virtual ApiVersions Version { get; set; } = ApiVersions.March_2020;
    }

    public class ListRequestBase : ApiListRequest, IRequestBase
    {
        public string Volume { get; set; }

        protected override void ToQueryStringInternal(ref System.Text.StringBuilder sb)
        {
            base.ToQueryStringInternal(ref sb);
            AppendQueryStringValue(ref sb, nameof(Volume), Volume);
        }
    }



}
