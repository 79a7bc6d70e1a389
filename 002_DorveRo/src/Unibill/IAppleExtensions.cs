/*
 * Apple receipt refresh request, with one event carrying a string and one without arguments.
 */
using System;

namespace Unibill
{
    public interface IAppleExtensions
    {
        event Action<string> onAppReceiptRefreshed;
        event Action onAppReceiptRefreshFailed;
        void refreshAppReceipt();
    }
}
