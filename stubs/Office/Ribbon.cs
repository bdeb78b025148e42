// Stand-in for the VSTO ribbon runtime (Microsoft.Office.Tools.Ribbon) and Office's RibbonControlSize.
// Not the real runtime: the host raises Load with PerformLoad and Click with PerformClick, which keeps
// the Windows Forms message loop going until an async handler has finished.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// SuspendLayout, ResumeLayout and PerformLayout do nothing in this stub. In the VSTO ribbon
    /// runtime they defer and then apply layout of the control's children.
    /// </summary>
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }
}

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        public RibbonFactory GetRibbonFactory() => new RibbonFactory();
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControl Control { get; internal set; }
    }

    public class RibbonUIEventArgs : EventArgs { }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonLabel CreateRibbonLabel() => new RibbonLabel();
    }

    public class RibbonControl : System.ComponentModel.Component
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonTab : RibbonControl
    {
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonControl
    {
        public List<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonLabel : RibbonControl { }

    public class RibbonButton : RibbonControl
    {
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
        public System.Drawing.Image Image { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public bool ShowImage { get; set; }
        public event RibbonControlEventHandler Click;

        // Raises Click and pumps messages until every async void handler it started has completed.
        public void PerformClick()
        {
            var previous = SynchronizationContext.Current;
            var context = new HostContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Click?.Invoke(this, new RibbonControlEventArgs { Control = this });
                while (context.Pending > 0)
                {
                    while (context.Posted.TryDequeue(out var work)) work.Item1(work.Item2);
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private sealed class HostContext : SynchronizationContext
        {
            internal int Pending;
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> Posted = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => Posted.Enqueue((d, state));
            public override void OperationStarted() => Pending++;
            public override void OperationCompleted() => Pending--;
        }
    }

    public class RibbonBase : RibbonControl
    {
        public RibbonBase(RibbonFactory factory) { Factory = factory; }
        public RibbonFactory Factory { get; }
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string RibbonType { get; set; }
        public event RibbonUIEventHandler Load;
        public void PerformLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
    }
}
