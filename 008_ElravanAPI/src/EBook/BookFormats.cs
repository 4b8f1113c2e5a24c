/*
 * Book layouts numbered 10, 20 and 30. With no zero member, default(BookFormats) is 0 and matches
 * no named format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DorvaLix.Core;

namespace Elravan.API.EBook
{
    public enum BookFormats : int
    {
        [Description("Printed Book")]       Print = 10,
        [Description("Single Column (beta)")] List = 20,
        [Description("Large Print")]        LargePrint = 30
    }
}
