/*
 * A code condition that decides whether a named loading step is one of a set of flag-enum loading
 * identifiers. Both constructors hook OnCondition to the Condition event, so evaluating the
 * condition runs OnCondition. The enum-taking constructor also stores the selected identifiers.
 * The step name comes from LoadingIdToCheck, or from the LoadTrlDataActivity that evaluates the
 * condition when LoadingIdToCheck is empty.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using Quest.Toad.Common.Activities;

namespace Quest.Toad.TrlLoading.Conditions
{
    public sealed class IgnoreLoadTrlDataCondition : CodeCondition
    {
        #region Properties

        public IgnoreLoadTrlDataCondition(Enum enumValue) : this()
        {
            LoadingIds = enumValue;
        }

        public IgnoreLoadTrlDataCondition()
        {
            Condition += OnCondition;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("Loading indetifiers"), Category("General")]
        public Enum LoadingIds
        {
            [DebuggerStepThrough]
            get { return (Enum)GetValue(LoadingIdsProperty); }
            [DebuggerStepThrough]
            set { SetValue(LoadingIdsProperty, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), Description("TRL loading identifier to check"), Category("General")]
        public string LoadingIdToCheck
        {
            [DebuggerStepThrough]
            get { return (string)GetValue(LoadingIdToCheckProperty); }
            [DebuggerStepThrough]
            set { SetValue(LoadingIdToCheckProperty, value); }
        }

        public static DependencyProperty LoadingIdsProperty = DependencyProperty.Register("LoadingIds", typeof(Enum), typeof(IgnoreLoadTrlDataCondition));
        public static readonly DependencyProperty LoadingIdToCheckProperty = DependencyProperty.Register("LoadingIdToCheck", typeof(string), typeof(IgnoreLoadTrlDataCondition));

        #endregion

        private void OnCondition(object sender, ConditionalEventArgs e)
        {
            // It defaults to true, so the result is true when neither property supplies an
            // identifier.
            bool bResult = true;

            var sLoadingIdToCheck = LoadingIdToCheck;

            if (string.IsNullOrEmpty(sLoadingIdToCheck))
            {
                var owner = sender as LoadTrlDataActivity;

                sLoadingIdToCheck = owner.LoadingId;
            }


            if (!string.IsNullOrEmpty(sLoadingIdToCheck))
            {
                var enumValues = Enum.GetValues(LoadingIds.GetType());             

                // The selected enum bits are packed into a BitVector32. The indexer below treats
                // each member's value as a mask and returns true only when every bit of that mask
                // is set.
                BitVector32 bv32ToLoad = new BitVector32((int)(object)LoadingIds);

                // For example, LoadingIds = 5 (bits 1 and 4) passes the members valued 1 and 4 but
                // not the one valued 2. The result is true only if a passing member's name equals
                // the identifier. A member valued 0 always passes the bit test.
                bResult = enumValues.Cast<Enum>().Any(enumValuePar => bv32ToLoad[(int)(object)enumValuePar] && (enumValuePar.ToString() == sLoadingIdToCheck));
            }


            e.Result = bResult;
        }
    }
}
