/*
 * Base request contract that carries only a settable Volume string.
 */
using System;

namespace Elravan.API.ServiceLayer
{
    public interface IRequestBase
    {
        String Volume { get; set; }
    }
}
