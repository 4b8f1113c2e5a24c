/*
 * Current aliases March_2020, so both names share the value 202003, and ToString may return either
 * name.
 */
namespace Elravan.API.ServiceLayer
{
    public enum ApiVersions : int
    {
        NotSet      = 0,
        Pre2020     = 2019,
        VolH_2020   = 2020,
        VolI_2021   = 2021,
        March_2020  = 202003,
        Current     = March_2020
    }
}
