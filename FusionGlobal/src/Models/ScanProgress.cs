/*
 * A view-model counter that turns CurrentValue out of MaxValue into a whole percentage in
 * Progress. Every change is announced through SetProperty, and Progress can only be set from
 * inside the class.
 */
using AbCommons.ViewModels;
using System;

namespace FusionGlobal.Models
{
    public class ScanProgress : BaseViewModel
    {
        #region Fields
        private int _maxValue;
        private int _currentValue;
        private int _progress;
        #endregion

        #region Properties
        public int MaxValue {
            get { return _maxValue; }
            set { SetProperty(ref _maxValue, value, "MaxValue"); }
        }

        public int CurrentValue {
            get { return _currentValue; }
            // Progress is recalculated only here, so changing MaxValue alone leaves Progress
            // unchanged.
            set { SetProperty(ref _currentValue, value, "CurrentValue"); Progress = CalculateProgress(); }
        }
        
        public int Progress {
            get { return _progress; }
            private set { SetProperty(ref _progress, value, "Progress"); }
        }
        #endregion

        #region Private Methods
        private int CalculateProgress()
        {
            // A zero maximum returns 0 instead of dividing by zero.
            if (MaxValue == 0)
                return 0;

            // Decimal arithmetic then rounding down: with MaxValue 3 and CurrentValue 2, 100/3
            // times 2 is 66.67, which gives 66. A current value above the maximum yields more than
            // 100.
            return (int)Math.Floor(100m / MaxValue * _currentValue);
        }
        #endregion
    }
}
