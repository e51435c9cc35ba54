/*
 * Contract that returns the list of DynamicSettingAttribute entries on request.
 */
using PriroNia.Helpers;
using System.Collections.Generic;

namespace PriroNia.Interfaces
{
    public interface IDynamicSettingAttributesProvider
    {
        IList<DynamicSettingAttribute> GetAttributes();
    }
}
