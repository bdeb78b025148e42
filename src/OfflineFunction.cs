/*
 * Flags a lost network on a ribbon label: ChkAppOnline replaces the text and ChkAppOffline appends
 * the notice in brackets, and both leave the label unchanged while NetworkInterface reports a
 * network.
 */
using System.Net.NetworkInformation;
using Microsoft.Office.Tools.Ribbon;

namespace ExcelAddInIkkatsu
{
    // ネットワークにつながっていない時だけ、ラベルにオフラインの知らせを出す
    internal static class OfflineFunction
    {
        private const string Notice = "オフラインです。ネットワーク接続を確認してください";

        internal static void ChkAppOnline(RibbonLabel label)
        {
            if (!NetworkInterface.GetIsNetworkAvailable()) label.Label = Notice;
        }

        internal static void ChkAppOffline(RibbonLabel label)
        {
            if (!NetworkInterface.GetIsNetworkAvailable()) label.Label += "（" + Notice + "）";
        }
    }
}
