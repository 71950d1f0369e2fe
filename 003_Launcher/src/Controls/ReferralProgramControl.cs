using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Launcher.Controls
{
    /// <summary>
    /// List of referral programs. ChangeHeighht folds every shown list to zero height while it has
    /// no programs and lets it size to its items otherwise.
    /// </summary>
    public class ReferralProgramControl : ItemsControl
    {
        #region Fields
        private static readonly List<WeakReference<ReferralProgramControl>> s_instances = new List<WeakReference<ReferralProgramControl>>();
        #endregion

        public ReferralProgramControl()
        {
            s_instances.Add(new WeakReference<ReferralProgramControl>(this));
        }

        public static void ChangeHeighht()
        {
            s_instances.RemoveAll(x => !x.TryGetTarget(out _));
            foreach (WeakReference<ReferralProgramControl> reference in s_instances)
            {
                if (reference.TryGetTarget(out ReferralProgramControl control))
                {
                    control.Height = control.Items.Count == 0 ? 0.0 : double.NaN;
                }
            }
        }
    }
}
