/*
 * Prepares a scan result for review before fusion. The scanned duplicate blocks are wrapped in a
 * ListCollectionView that is filtered by search keywords and re-sorted on a worker thread whenever
 * a sort criterion is picked. The select and unselect commands change IsSelected on every block,
 * and Next stays enabled only while at least one block is selected. Next then hands Analytics to
 * deduplication, or shows the trial-expired view, through the mediator, while Cancel returns the
 * user to the one-click view.
 */
using AbDefault;
using FileFusion.Model;
using FileFusion.Model.Mediator;
using FileFusion.View;
using FusionGlobal.Enums;
using FusionGlobal.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace FileFusion.ViewModel.ViewModels
{
    public class CandidatesViewModel : AbCommons.ViewModels.BaseViewModel
    {
        #region Property

        #region Fields
        private ScanAnalytics _analytics;
        private String _searchKeyword;

        private ListCollectionView _blockCollectionView;

        /// <summary>
        /// Holds the current criterion; setting it through the property always starts a new sort.
        /// </summary>
        private ScanSearchSortCriteria _selectedSortCriteria;
        private ObservableCollection<ScanSearchSortCriteria> _sortCriteriaList;
        private String _scannedSources;

        #endregion

        #region Accessors/Mutators

        public String ScannedSources
        {
            get { return _scannedSources; }
            set { base.SetProperty(ref _scannedSources, value); }
        }

        public ObservableCollection<ScanSearchSortCriteria> SortCriteriaList
        {
            get { return _sortCriteriaList; }
            set { base.SetProperty(ref _sortCriteriaList, value); }
        }

        public ScanSearchSortCriteria SelectedSortCriteria
        {
            get { return _selectedSortCriteria; }
            // Every assignment runs SortCommand, including the constructor's FILESIZE_DESC one, so
            // SortCommand must be created before this setter is first used.
            set { base.SetProperty(ref _selectedSortCriteria, value); SortCommand.Execute(value); }
        }

        public ScanAnalytics Analytics
        {
            get { return _analytics; }
            set { base.SetProperty(ref _analytics, value); }
        }

        public String SearchKeyword
        {
            get { return _searchKeyword; }
            set
            {
                // Changing the keyword filters the current view again. The constructor sets the
                // keyword before the view exists, and the null check skips that case.
                base.SetProperty(ref _searchKeyword, value);

                if (BlockCollectionView != null)
                {
                    if (BlockCollectionView.Filter == null) BlockCollectionView.Filter = SearchForInput;
                    BlockCollectionView.Refresh();
                }
            }
        }

        /// <summary>
        /// Each sort replaces this view with a new one, so bindings must follow the property rather
        /// than keep the old view.
        /// </summary>
        public ListCollectionView BlockCollectionView
        {
            get { return _blockCollectionView; }
            set { base.SetProperty(ref _blockCollectionView, value); }
        }

        #endregion

        #endregion

        #region Commands

        public System.Windows.Input.ICommand SortCommand { get; set; }

        public System.Windows.Input.ICommand SelectAllEntriesCommand { get; set; }

        public System.Windows.Input.ICommand UnselectAllEntriesCommand { get; set; }

        public System.Windows.Input.ICommand NextCommand { get; set; }

        public System.Windows.Input.ICommand CancelCommand { get; set; }

        #endregion

        public CandidatesViewModel(ScanAnalytics analytics)
        {
            // ScannedSources starts empty so the loop below can tell the first source from the
            // rest.
            ScannedSources = "";
            Analytics = analytics;

            // Every source is upper-cased and the sources are joined with ", ". For example,
            // "c:\a", "d:\b", "e:\c" gives "C:\A, D:\B, E:\C".
            foreach (string s in analytics.ScannedSources)
            {
                if (String.IsNullOrWhiteSpace(ScannedSources))
                    ScannedSources = s.ToUpper();
                else
                    ScannedSources = ScannedSources + ", " + s.ToUpper();
            }

            // The keyword starts as the resource placeholder text, which SearchForInput treats as
            // matching every block.
            SearchKeyword = (String)Application.Current.Resources[@"FileFusion.Search"];

            SortCommand = new AbCommons.Commands.RelayCommand(SortScanList);
            SelectAllEntriesCommand = new AbCommons.Commands.RelayCommand(SelectAllEntries);
            UnselectAllEntriesCommand = new AbCommons.Commands.RelayCommand(UnselectAllEntries);
            // Next is enabled only while CheckForSelection finds a selected block.
            NextCommand = new AbCommons.Commands.RelayCommand(FuseDuplicates, CheckForSelection);
            CancelCommand = new AbCommons.Commands.RelayCommand(CancelFusion);

            // The default view of the analytics list is used, so the first view shows the scan
            // order until the constructor's sort replaces it.
            BlockCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(analytics.ScannedDuplicates);
            BlockCollectionView.Filter = SearchForInput;

            SetSortCriterias();
            // FILESIZE_DESC puts the largest blocks first once the asynchronous sort finishes.
            SelectedSortCriteria = ScanSearchSortCriteria.FILESIZE_DESC;
        }

        /// <summary>
        /// The three messages go out in this order: show navigation, set the category to OneClick,
        /// then switch to the OneClick view.
        /// </summary>
        private void CancelFusion(object obj)
        {
            Mediator.Instance.NotifyColleagues(FileFusion.Model.Mediator.MediatorToken.ShowNavigation);
            Mediator.Instance.NotifyColleagues(FileFusion.Model.Mediator.MediatorToken.CurrentNavigationCategory, Model.Enum.View.OneClick);
            Mediator.Instance.NotifyColleagues(FileFusion.Model.Mediator.MediatorToken.ChangeView, Model.Enum.View.OneClick);
        }

        private bool CheckForSelection(object obj)
        {
            // All blocks in the source collection are counted, so a selected block hidden by the
            // search still enables Next.
            if (((ObservableCollection<DuplicateBlock>)BlockCollectionView.SourceCollection).Where(x => x.IsSelected == true).Count() > 0) return true;
            return false;
        }

        private void FuseDuplicates(object obj)
        {
            AbDefault.AbstractApplication.Log.Info(@"Restriction: Website -> go to TrialExpertSettingsView");

            var checker = new Helper.VersionRestrictionHelper();
            var restrictions = checker.getVersionRestriction();

            // A null restriction result counts as not expired and leads to deduplication.
            if (restrictions != null && restrictions.IsExpired)
            {
                AbDefault.AbstractApplication.Log.Info("Trial version is expired");
                Mediator.Instance.NotifyColleagues(MediatorToken.HideNavigation);
                Mediator.Instance.NotifyColleagues(MediatorToken.ChangeView, Model.Enum.View.TrialExpired);
            }
            else
            {
                AbDefault.AbstractApplication.Log.Info("This is a trial version, but free quota not yet used up");
                Mediator.Instance.NotifyColleagues(MediatorToken.HideNavigation);
                // The same Analytics object is passed on. Sorting reorders only a copy of the
                // list, and it holds the same DuplicateBlock objects, so selections made in any
                // sort order still reach it.
                Mediator.Instance.NotifyColleagues(MediatorToken.ChangeToDeduplication, this.Analytics);
            }
        }

        private void SelectAllEntries(object obj)
        {
            // This walks the source collection, not the filtered view, so blocks hidden by the
            // search are selected too.
            foreach (var item in BlockCollectionView.SourceCollection)
            {
                ((DuplicateBlock)item).IsSelected = true;
            }
        }

        private void UnselectAllEntries(object obj)
        {
            // Blocks hidden by the search are cleared as well.
            foreach (var item in BlockCollectionView.SourceCollection)
            {
                ((DuplicateBlock)item).IsSelected = false;
            }
        }

        /// <summary>
        /// The direction comes from the criterion's name: FILESIZE_DESC contains "DESC" and gives
        /// Descending, while FILESIZE_ASC keeps Ascending.
        /// </summary>
        private async void SortScanList(object obj)
        {
            ScanSearchSortCriteria criteria = (ScanSearchSortCriteria)obj;
            System.ComponentModel.ListSortDirection sortDirection = System.ComponentModel.ListSortDirection.Ascending;

            if (criteria.ToString().Contains(@"DESC")) sortDirection = System.ComponentModel.ListSortDirection.Descending;

            await SetSorting(criteria, sortDirection);
        }

        /// <summary>
        /// The sort builds a new collection and replaces BlockCollectionView with that collection's
        /// default view, which gets the search filter again.
        /// </summary>
        internal async Task SetSorting(ScanSearchSortCriteria property, System.ComponentModel.ListSortDirection sortDirection)
        {
            AbDefault.AbstractApplication.Log.Info("Sorting starts (" + property.ToString() + ")");
            // OfType is lazy, so the current blocks are enumerated inside SortCollection's
            // Task.Run on a worker thread.
            RangeObservableCollection<DuplicateBlock> sortedCollection = await SortCollection(BlockCollectionView.SourceCollection.OfType<DuplicateBlock>(), sortDirection, property);
            BlockCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(sortedCollection);
            // A new default view has no filter, so the search filter is attached again and applied
            // with Refresh.
            BlockCollectionView.Filter = SearchForInput;
            BlockCollectionView.Refresh();
            AbDefault.AbstractApplication.Log.Info("Sorting ends (" + property.ToString() + ")");
        }

        private async Task<RangeObservableCollection<DuplicateBlock>> SortCollection(IEnumerable<DuplicateBlock> collection, System.ComponentModel.ListSortDirection sortDirection, ScanSearchSortCriteria target)
        {
            // The ordering runs on the thread pool, and the finished collection is returned to the
            // awaiting caller.
            return await Task.Run(() =>
            {
                RangeObservableCollection<DuplicateBlock> collectionToReturn = new RangeObservableCollection<DuplicateBlock>();

                // The criterion and direction must agree. For example, BLOCKNAME_ASC with
                // Descending falls to the default branch and returns an empty collection.
                // SortScanList derives the direction from the name, so calls through it always
                // agree.
                if (sortDirection == System.ComponentModel.ListSortDirection.Ascending)
                {
                    switch (target)
                    {
                        case ScanSearchSortCriteria.BLOCKNAME_ASC:
                            // OrderBy is stable, so blocks with equal keys keep their order from
                            // the previous sort.
                            collectionToReturn.AddRange(collection.OrderBy(x => x.BlockName));
                            break;
                        case ScanSearchSortCriteria.DUPLICATECOUNT_ASC:
                            collectionToReturn.AddRange(collection.OrderBy(x => x.DuplicateCount));
                            break;
                        case ScanSearchSortCriteria.FILESIZE_ASC:
                            collectionToReturn.AddRange(collection.OrderBy(x => x.AllocatedSpace));
                            break;
                        default:
                            AbDefault.AbstractApplication.Log.Warn(@"No valid target property selected. (ASC Sorting)");
                            break;
                    }
                }
                else if (sortDirection == System.ComponentModel.ListSortDirection.Descending)
                {
                    switch (target)
                    {
                        case ScanSearchSortCriteria.BLOCKNAME_DESC:
                            // Descending string order puts names later in the alphabet first, for
                            // example "b" before "a".
                            collectionToReturn.AddRange(collection.OrderByDescending(x => x.BlockName));
                            break;
                        case ScanSearchSortCriteria.DUPLICATECOUNT_DESC:
                            collectionToReturn.AddRange(collection.OrderByDescending(x => x.DuplicateCount));
                            break;
                        case ScanSearchSortCriteria.FILESIZE_DESC:
                            collectionToReturn.AddRange(collection.OrderByDescending(x => x.AllocatedSpace));
                            break;
                        default:
                            AbDefault.AbstractApplication.Log.Warn(@"No valid target property selected. (DESC Sorting)");
                            break;
                    }
                }

                return collectionToReturn;
            });
        }

        private void SetSortCriterias()
        {
            this.SortCriteriaList = new ObservableCollection<ScanSearchSortCriteria>();
            // The list holds every enum value in declaration order, so a new value in the enum
            // appears in the list automatically.
            foreach (ScanSearchSortCriteria criteria in Enum.GetValues(typeof(ScanSearchSortCriteria)))
            {
                this.SortCriteriaList.Add(criteria);
            }
        }

        /// <summary>
        /// A block passes when any keyword is a case-insensitive substring of its name. The keyword
        /// text is split at commas and semicolons, and spaces are removed from each part. For
        /// example, "foo; Bar" gives "foo" and "Bar", so a block named "bar.txt" matches. An empty
        /// keyword text splits into one empty string, which every name contains.
        /// </summary>
        private bool SearchForInput(object obj)
        {
            DuplicateBlock dup = (DuplicateBlock)obj;

            foreach (string keyword in SearchKeyword.Split(new char[] { ',', ';' }))
            {
                string tmpKeyword = keyword.Replace(" ", "");
                // Because && binds tighter than ||, the placeholder test stands alone. A keyword
                // equal to the placeholder text passes every item, even a null one.
                if (dup != null && dup.BlockName.ToLower().Contains(tmpKeyword.ToLower()) || tmpKeyword.Equals((String)Application.Current.Resources[@"FileFusion.Search"]))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
