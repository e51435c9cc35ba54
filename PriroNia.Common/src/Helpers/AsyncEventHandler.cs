/*
 * Delegate shape for event handlers whose callers can await a returned Task.
 */
using System.Threading.Tasks;

namespace PriroNia.Common.Helpers
{
    public delegate Task AsyncEventHandler<in T>(object sender, T e);
}
