/*
 * Builds and pages the list of accounts a user can pick as preferred, from the account details
 * given at construction, for data-bound views. LoadPreferredAccListData turns the profile's
 * accounts into PreferredAccModel rows, with the selected account or its managing group first, and
 * records selection state through OldSelectedAcc, SelectedAcc and SelectedIndex. While it works it
 * can publish partial results into PreferredAccList. UpdateSelectedPreferredAccListData then grows
 * the visible subset from that full list in steps of at most 50. Status texts, loading flags and
 * error flags are bindable properties that both methods update as they run.
 */
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Helper.ResourceData;
using LormeBex.Model;
using LormeBex.Repository;
using Torlalor.PowerCommand.MobileClient.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace LormeBex.ViewModel
{
    class PreferredAccViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Backing field for the subset shown so far; UpdateSelectedPreferredAccListData reads its
        /// Result to learn how many rows are already visible.
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<PreferredAccModel>> visiblePreferredAccList;

        public NotifyTaskCompletion<ObservableCollection<PreferredAccModel>> VisiblePreferredAccList
        {
            get { return visiblePreferredAccList; }
            set
            {
                Set<NotifyTaskCompletion<ObservableCollection<PreferredAccModel>>>(
                    ref visiblePreferredAccList, value);
            }
        }
        /// <summary>
        /// Backing field for the complete row list that paging draws from; SetPreferredAccList
        /// replaces it.
        /// </summary>
        private NotifyTaskCompletion<ObservableCollection<PreferredAccModel>> preferredAccList;

        public NotifyTaskCompletion<ObservableCollection<PreferredAccModel>> PreferredAccList
        {
            get { return preferredAccList; }
            set
            {
                Set<NotifyTaskCompletion<ObservableCollection<PreferredAccModel>>>(
                    ref preferredAccList, value);
            }
        }

        /// <summary>
        /// Starts with the connection texts and is switched to the general error texts by each
        /// catch block below.
        /// </summary>
        string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        public string ErrorHeader
        {
            get { return _errorHeader; }
            set { Set<string>(ref _errorHeader, value); }
        }

        string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        public string ErrorText
        {
            get { return _errorText; }
            set { Set<string>(ref _errorText, value); }
        }

        /// <summary>
        /// This class only ever sets the flag to true, inside its catch blocks.
        /// </summary>
        private bool _isErrorVisible;
        public bool IsErrorVisible
        {
            get
            {
                return _isErrorVisible;
            }
            set
            {
                Set<bool>(ref _isErrorVisible, value);
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                Set<bool>(ref _isLoading, value);
            }
        }

        /// <summary>
        /// True while data is loading; only a successful LoadPreferredAccListData sets it back to
        /// false.
        /// </summary>
        private bool isUpdateTextVisible;
        public bool IsUpdateTextVisible
        {
            get { return isUpdateTextVisible; }
            set { Set<bool>(ref isUpdateTextVisible, value); }
        }

        /// <summary>
        /// When true, assigning SelectedAcc first clears IsSelected on the current and the old
        /// selection, so at most those two rows lose their highlight.
        /// </summary>
        private bool isNewSelected;
        public bool IsNewSelected
        {
            get { return isNewSelected; }
            set { Set<bool>(ref isNewSelected, value); }
        }

        /// <summary>
        /// Holds either the localized loading text or the "updated at" text with the last
        /// successful load time.
        /// </summary>
        private string _updateTime;
        public string UpdateTime
        {
            get { return _updateTime; }
            set { Set<string>(ref _updateTime, value); }
        }

        /// <summary>
        /// Stores the account details that every load reads and shows the loading text until the
        /// first load completes.
        /// </summary>
        public PreferredAccViewModel(ProfileInfoModel AccountDetails)
        {
            profile = AccountDetails;
            IsUpdateTextVisible = true;
            UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
        }

        /// <summary>
        /// Returns a new collection made of the visible rows plus the next batch from
        /// PreferredAccList, without assigning it to VisiblePreferredAccList. Example: 50 visible
        /// of 120 gives 70 remaining, so 50 are added (100); the next call finds 20 remaining and
        /// adds all 20 (120); a further call adds nothing and returns the current visible
        /// collection.
        /// </summary>
        public async Task<ObservableCollection<PreferredAccModel>> UpdateSelectedPreferredAccListData()
        {
            try
            {
                UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
                // Both wrappers must already be set; a null wrapper or Result throws here and ends
                // in the catch block.
                int prevcount = VisiblePreferredAccList.Result.Count;
                IsUpdateTextVisible = true;
                IsLoading = false;
                var visiblePreferredAccList1 = visiblePreferredAccList.Result;

                // Exactly 50 remaining falls to the second branch, which still takes all 50, so a
                // batch never exceeds 50.
                if ((PreferredAccList.Result.Count - prevcount) > 50)
                {
                    visiblePreferredAccList1 = new ObservableCollection<PreferredAccModel>(visiblePreferredAccList1.Concat(PreferredAccList.Result.Skip(prevcount).Take(50)).ToList());
                }
                else if ((PreferredAccList.Result.Count - prevcount) > 0)
                {
                    visiblePreferredAccList1 = new ObservableCollection<PreferredAccModel>(visiblePreferredAccList1.Concat(PreferredAccList.Result.Skip(prevcount).Take((PreferredAccList.Result.Count - prevcount)).ToList()));
                }
                // When nothing remains, this is the same collection object that was passed in, not
                // a copy.
                return visiblePreferredAccList1;
            }
            catch (Exception)
            {
                // On any failure the error texts are shown and the unchanged visible list is
                // returned, so the caller never gets null here.
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                return VisiblePreferredAccList.Result;
            }
        }

        /// <summary>
        /// Index of the selected row in the list built by LoadPreferredAccListData; it is set only
        /// when a selected account is placed.
        /// </summary>
        int selectedIndex;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                Set<int>(ref selectedIndex, value);
            }
        }

        /// <summary>
        /// The row selected when the list was built; the SelectedAcc setter compares new values
        /// against it.
        /// </summary>
        PreferredAccModel oldSelectedAcc;
        public PreferredAccModel OldSelectedAcc
        {
            get { return oldSelectedAcc; }
            set
            {
                Set<PreferredAccModel>(ref oldSelectedAcc, value);
            }
        }


        /// <summary>
        /// Setter rules: with a single account (IsOnlyChild) a null value or one with the same Id
        /// as OldSelectedAcc is ignored and the field keeps its value.
        /// </summary>
        PreferredAccModel selectedAcc;
        public PreferredAccModel SelectedAcc
        {
            get { return selectedAcc; }
            set
            {
                // Id.CompareTo returns 0 for equal Ids, so picking the same account again is a
                // no-op in this mode.
                if (IsOnlyChild)
                {
                    if (OldSelectedAcc == null || value == null || OldSelectedAcc.Id.CompareTo(value.Id) == 0)
                    {
                        return;
                    }
                }
                if (IsNewSelected)
                {
                    if (selectedAcc != null) selectedAcc.IsSelected = false;
                    if (OldSelectedAcc != null) OldSelectedAcc.IsSelected = false;
                }
                // Set raises a property change only when the value differs from the stored one.
                Set<PreferredAccModel>(ref selectedAcc, value);
            }
        }

        /// <summary>
        /// Account details passed in at construction; a null profile makes LoadPreferredAccListData
        /// return null.
        /// </summary>
        ProfileInfoModel profile { get; set; }
        Guid selectedAccountGuid { get; set; }
        /// <summary>
        /// Set true when the flat branch finds exactly one account, and false when the grouped
        /// branch runs.
        /// </summary>
        private bool IsOnlyChild;

        /// <summary>
        /// Overwritten on every load from profile.SelectedAccount, so a value assigned from outside
        /// lasts only until the next load.
        /// </summary>
        public Guid SelectedAccountGuid
        {
            get { return selectedAccountGuid; }
            set
            {
                selectedAccountGuid = value;
            }
        }

        /// <summary>
        /// Builds rows in one of two layouts. If the profile has no top-level accounts, the rows
        /// are a flat name-sorted list with the selected account first. Otherwise the rows are
        /// grouped, each top-level account followed by its children. When IsFullList is false the
        /// list is cut near 50 rows and the loading text is shown. It returns null when the profile
        /// is null or any exception occurs.
        /// </summary>
        public async Task<ObservableCollection<PreferredAccModel>> LoadPreferredAccListData(bool IsFullList)
        {
            try
            {
                if (!IsFullList)
                {
                    IsUpdateTextVisible = true;
                    UpdateTime = AssetsData.ResourceManager.GetString("LoadingData", new CultureInfo(App.LanguagePreference));
                }
                List<Guid> managingAccountsIDs = new List<Guid>();
                long start, end;
                // Start time for the load duration reported to analytics after the rows are built.
                DateTime current = System.DateTime.Now;
                start = current.Ticks;
                ObservableCollection<PreferredAccModel> Items = new ObservableCollection<PreferredAccModel>();
                // In the grouped layout this local counts accounts visited and children added, and
                // it drives the 50-row cut; the SNo written into each row comes from counter
                // instead.
                int SNo = -1;
                if (profile != null)
                {
                    // Falls back to a default Guid when the profile has no selected account.
                    selectedAccountGuid = new Guid();
                    if (profile.SelectedAccount != null)
                        selectedAccountGuid = (Guid)profile.SelectedAccount;

                    // ManagingAccountId is cast to Guid further down; when it has no value its
                    // ToString gives an empty string, so this query keeps only top-level accounts.
                    var accountswithnomanageaccount = profile.Accounts.OrderBy(p => p.Name).Where(a => string.IsNullOrEmpty(a.ManagingAccountId.ToString()));
                    managingAccountsIDs = profile.Accounts.OrderBy(p => p.Name).Where(a => string.IsNullOrEmpty(a.ManagingAccountId.ToString())).Select(a => a.Id).ToList();
                    var accountswithmanageaccount = profile.Accounts.OrderBy(p => p.Name).Where(a => !string.IsNullOrEmpty(a.ManagingAccountId.ToString()));
                    int all = -1;
                    if (accountswithnomanageaccount != null)
                        if (accountswithnomanageaccount.Any() == false)
                        {
                            // Flat layout: there are no top-level accounts, so every account is
                            // listed by name.
                            var managingaccountsAllSorted = profile.Accounts.OrderBy(p => p.Name);
                            var selectedAccModel = managingaccountsAllSorted.Select(a => a).Where(a => a.Id == selectedAccountGuid).FirstOrDefault();
                            // The selected account, if found, becomes row 0 and is recorded as
                            // both the old and the current selection.
                            if (selectedAccModel != null)
                            {
                                {
                                    Items.Add(new PreferredAccModel
                                    {
                                        SNo = 0,
                                        AccountName = selectedAccModel.Name,
                                        Id = selectedAccModel.Id,
                                        IsSelected = true,
                                        ManageAccount = false
                                    }
                                    );
                                    OldSelectedAcc = Items[0];
                                    SelectedAcc = Items[0];
                                    SelectedIndex = 0;
                                }
                            }
                            // Rows after the selected one are numbered from 1, even when no
                            // selected row was added.
                            SNo = 1;

                            foreach (var clientAcc in managingaccountsAllSorted)
                            {
                                if (selectedAccountGuid != clientAcc.Id)
                                {
                                    Items.Add(new PreferredAccModel
                                    {
                                        SNo = SNo++,
                                        AccountName = clientAcc.Name,
                                        Id = clientAcc.Id,
                                        IsSelected = false,
                                        ManageAccount = false
                                    }
                                    );
                                    // The local counter starts at 1 and rises once per row
                                    // appended, so it reaches 50 after 49 other accounts; with the
                                    // selected row in front a partial list holds at most 50 rows.
                                    if (SNo == 50 && IsFullList == false)
                                        break;
                                    if ((all / 30) == 1)
                                        SetPreferredAccList(Items);
                                }
                            }
                            // Counts every account in the profile, including the selected one.
                            if (managingaccountsAllSorted.Count() == 1)
                            {
                                IsOnlyChild = true;
                            }
                        }
                        else
                        {
                            // Grouped layout: children whose managing account is not among the
                            // top-level accounts come first, then the selected group, then the
                            // remaining groups.
                            IsOnlyChild = false;
                            int counter = 0;
                            var selchildselected = false;
                            AccountInfoModel selectedAccModel = null;
                            // Orphan children are those whose ManagingAccountId is not the Id of
                            // any top-level account in this profile.
                            var IsSelectedChild = accountswithmanageaccount.Where(a => !managingAccountsIDs.Contains((Guid)a.ManagingAccountId));
                            if (IsSelectedChild.Any())
                            {
                                // A selected orphan child goes first at index 0 and marks
                                // selchildselected, which later stops its parent group from being
                                // pulled to the front.
                                selectedAccModel = IsSelectedChild.Where(a => a.Id == selectedAccountGuid).FirstOrDefault();
                                if (selectedAccModel != null)
                                {

                                    {
                                        Items.Add(new PreferredAccModel
                                        {
                                            SNo = counter++,
                                            AccountName = selectedAccModel.Name,
                                            Id = selectedAccModel.Id,
                                            IsSelected = true,
                                            ManageAccount = false
                                        }
                                        );
                                        selchildselected = true;
                                        OldSelectedAcc = Items[0];
                                        SelectedAcc = Items[0];
                                        SelectedIndex = 0;
                                    }
                                }
                                foreach (var item in IsSelectedChild)
                                {
                                    // Skips the selected orphan already placed at the top so it is
                                    // not listed twice.
                                    if ((selectedAccModel == null) || (item.Id != selectedAccModel.Id))
                                        Items.Add(new PreferredAccModel
                                        {
                                            SNo = counter++,
                                            AccountName = item.Name,
                                            Id = item.Id,
                                            IsSelected = false,
                                            ManageAccount = false
                                        }
                              );
                                }
                            }
                            // With no selected orphan, the selected account may itself be a
                            // top-level account.
                            if (selectedAccModel == null)
                            {
                                selectedAccModel = accountswithnomanageaccount.Select(a => a).Where(a => a.Id == selectedAccountGuid).FirstOrDefault();
                            }
                            // If the selection is a child of a top-level account, its parent is
                            // used, so the whole group can be placed ahead of the others.
                            if (selectedAccModel == null)//if child not selected select parent
                            {
                                var childIsSelAccModel = profile.Accounts.Select(a => a).Where(a => a.Id == selectedAccountGuid).FirstOrDefault();
                                if (childIsSelAccModel != null && !string.IsNullOrEmpty(childIsSelAccModel.ManagingAccountId.ToString()))
                                    selectedAccModel = accountswithnomanageaccount.Select(a => a).Where(e => e.Id == childIsSelAccModel.ManagingAccountId).FirstOrDefault();
                            }

                            if (selectedAccModel != null)
                            {
                                // all marks the index where the selected group starts, right after
                                // any orphan rows.
                                all = Items.Count();
                                if (selchildselected == false)
                                {
                                    // The parent row is marked selected only when the parent
                                    // itself is the selected account.
                                    Items.Add(new PreferredAccModel
                                    {
                                        SNo = counter++,
                                        AccountName = selectedAccModel.Name,
                                        Id = selectedAccModel.Id,
                                        IsSelected = selectedAccModel.Id == selectedAccountGuid ? true : false,
                                        ManageAccount = true
                                    }
                                   );
                                    var children = profile.Accounts.OrderBy(p => p.Name).Where(clientAcc => (!string.IsNullOrEmpty(clientAcc.ManagingAccountId.ToString()) && selectedAccModel.Id == clientAcc.ManagingAccountId)).Select(clientAcc => new { clientAcc });
                                    // Selection state is set only for partial loads; a full load
                                    // leaves the earlier selection untouched.
                                    if (selectedAccModel.Id == selectedAccountGuid && IsFullList == false)
                                    {
                                        OldSelectedAcc = Items[all];
                                        SelectedAcc = Items[all];
                                        SelectedIndex = all;
                                    }
                                    // Because all equals Items.Count at each Insert, every child
                                    // lands directly after the parent and the previously inserted
                                    // children.
                                    all++;

                                    foreach (var clientAcc in children)
                                    {
                                        // The selected child is flagged and, for partial loads,
                                        // becomes the current selection at its index.
                                        if (clientAcc.clientAcc.Id == selectedAccountGuid)
                                        {
                                            {
                                                Items.Insert(all, new PreferredAccModel
                                                {
                                                    SNo = counter++,
                                                    AccountName = clientAcc.clientAcc.Name,
                                                    Id = clientAcc.clientAcc.Id,
                                                    IsSelected = true,
                                                    ManageAccount = false
                                                }
                                                );
                                                if (IsFullList == false)
                                                {
                                                    OldSelectedAcc = Items[all];
                                                    SelectedAcc = Items[all];
                                                    SelectedIndex = all;
                                                }
                                                all++;
                                            }
                                        }
                                        else
                                        {
                                            Items.Insert(all++, new PreferredAccModel
                                            {
                                                SNo = counter++,
                                                AccountName = clientAcc.clientAcc.Name,
                                                Id = clientAcc.clientAcc.Id,
                                                IsSelected = false,
                                                ManageAccount = false
                                            }
                                            );
                                        }
                                        // Children of the selected group raise the cut counter but
                                        // cannot trigger the cut, which is checked only in the
                                        // loop below.
                                        SNo++;
                                    }
                                }
                            }
                            foreach (var managingAccount in accountswithnomanageaccount)
                            {
                                // Incremented for every top-level account visited, including the
                                // group already placed above.
                                SNo++;
                                var children = profile.Accounts.OrderBy(p => p.Name).Where(clientAcc => (!string.IsNullOrEmpty(clientAcc.ManagingAccountId.ToString()) && managingAccount.Id == clientAcc.ManagingAccountId)).Select(clientAcc => new { clientAcc });

                                // A group containing the selected account, or headed by it, was
                                // already added at the front and is skipped here to avoid
                                // duplicates.
                                var childexists = children.Where(e => e.clientAcc.Id == selectedAccountGuid).Any();
                                if (managingAccount.Id != selectedAccountGuid && !childexists)
                                {
                                    Items.Add(new PreferredAccModel
                                    {
                                        SNo = counter++,
                                        AccountName = managingAccount.Name,
                                        Id = managingAccount.Id,
                                        IsSelected = managingAccount.Id == selectedAccountGuid ? true : false,
                                        ManageAccount = true
                                    }
                                    );
                                    foreach (var clientAcc in children)
                                    {
                                        Items.Add(new PreferredAccModel
                                        {
                                            SNo = counter++,
                                            AccountName = clientAcc.clientAcc.Name,
                                            Id = clientAcc.clientAcc.Id,
                                            IsSelected = false,
                                            ManageAccount = false
                                        }
                                        );
                                        SNo++;
                                    }
                                    // The cut is checked only after a whole group is added, so
                                    // groups are never split. Example: with five children per
                                    // group the counter goes -1, 5, 11 … 47 after eight groups and
                                    // 53 after nine, so nine groups (54 rows) are published before
                                    // stopping.
                                    if ((SNo > 50) && (IsFullList == false))
                                    {
                                        SetPreferredAccList(Items);
                                        break;
                                    }
                                    // Integer division yields 1 for counter values from 30 to 59,
                                    // so each group that ends in that range republishes the
                                    // partial rows.
                                    if ((SNo / 30) == 1)
                                        SetPreferredAccList(Items);
                                }
                            }
                        }
                }
                else
                {
                    // No profile: the method ends without changing status texts or sending
                    // timings.
                    return null;
                }

                current = System.DateTime.Now;
                end = current.Ticks;

                // Integer division of ticks by TicksPerSecond reports whole seconds, truncated;
                // 27,000,000 ticks give 2.
                App.DataAnalyticsServiceHandle.SendTimings(ScreenTags.SCR_DASHBOARD_SITEDETAILS,
                  (end - start) / TimeSpan.TicksPerSecond,
                  TimingVariable.DATA_LOAD, TimingLabel.DASHBOARD_CARDVIEW);

                // The localized prefix is followed by the current time on a 12-hour clock with an
                // AM/PM designator.
                UpdateTime = string.Format(AppData.ResourceManager.GetString("Updated_at", new CultureInfo(App.LanguagePreference)) + "{0:hh:mm:ss tt}", System.DateTime.Now);
                // Hides the loading text only on the success path; both catch blocks leave it as
                // it was.
                IsUpdateTextVisible = false;
                return Items;
            }
            catch (WebApiProxyResponseException webEx)
            {
                // Network response failures show the error texts, store a local exception record
                // and report the exception to analytics before returning null.
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "PreferredAccViewModel:LoadViewData",
                    ExceptionMessage = "Exception occured while fetching preferred account data",
                    TimeStamp = System.DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(webEx, System.DateTime.Now);
                return null;
            }
            catch (Exception exe)
            {
                // Any other failure is handled the same way as the response failure above, so
                // callers see null for both.
                ErrorHeader = GetResourceData.GetResourceValueFromAssetsData("ErrorHeader");
                ErrorText = GetResourceData.GetResourceValueFromAssetsData("ErrorText");
                IsErrorVisible = true;
                var exceptionModel = new ExceptionModel()
                {
                    ExceptionOrigin = "PreferredAccViewModel:LoadViewData",
                    ExceptionMessage = "Exception occured while fetching preferred account data",
                    TimeStamp = System.DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exceptionModel);
                App.DataAnalyticsServiceHandle.SendErrors(exe, System.DateTime.Now);
                return null;
            }
        }

        /// <summary>
        /// Wraps the current collection object in a new task wrapper; rows added to the same
        /// collection afterwards also appear through PreferredAccList.
        /// </summary>
        private void SetPreferredAccList(ObservableCollection<PreferredAccModel> data)
        {
            PreferredAccList = new NotifyTaskCompletion<ObservableCollection<PreferredAccModel>>(Task.Run(() => data));
        }
        /// <summary>
        /// Returns a managing account's children sorted by name, each wrapped in an anonymous
        /// object under clientAcc. The query runs lazily, so the catch covers only failures while
        /// it is built, such as a null profile, and errors while enumerating reach the caller.
        /// </summary>
        private IEnumerable<object> getChildAccounts(Guid managingAccountId)
        {
            try
            {
                return profile.Accounts.OrderBy(p => p.Name).Where(clientAcc => (!string.IsNullOrEmpty(clientAcc.ManagingAccountId.ToString()) && managingAccountId == clientAcc.ManagingAccountId)).Select(clientAcc => new { clientAcc });
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
