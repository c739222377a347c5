/*
 * Serves as both a view model and a SQLite repository of UnitSetModel rows, inheriting the
 * database connection and lock from BaseRepository. Its two switch methods change the stored unit
 * preference. Each one finds the first user preference holding the opposite unit type and updates
 * that row through the app-wide preferences database. Failures in either switch are written to the
 * app's exception database and sent to the analytics service instead of propagating. The error
 * header, text and visibility properties raise PropertyChanged so bound views can show a
 * connection message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LormeBex.CustomControl;
using LormeBex.Helper;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Model;
using LormeBex.Repository;
using SQLite;

namespace LormeBex.ViewModels
{
    public class UnitsOfMeasureViewModel : BaseRepository<UnitSetModel>, INotifyPropertyChanged
    {

        public UnitsOfMeasureViewModel()
        {
            // GlobalInstance makes DependencyService hand back one shared network implementation
            // rather than a new object per view model.
            DeviceNetwork = Xamarin.Forms.DependencyService.Get<LormeBex.Helper.DependencyInterface.INetwork>(Xamarin.Forms.DependencyFetchTarget.GlobalInstance);
        }
        public LormeBex.Helper.DependencyInterface.INetwork DeviceNetwork { get; set; }
        public IDialogService Service { get; set; }
        bool _isErrorVisible;
        /// <summary>
        /// Both error strings are read from resource assets when the object is built, so they hold
        /// those values until a setter replaces them.
        /// </summary>
        string _errorHeader = GetResourceData.GetResourceValueFromAssetsData("ConnectionHeader");
        string _errorText = GetResourceData.GetResourceValueFromAssetsData("ConnectionText");
        public string ErrorHeader
        {
            get
            {
                return _errorHeader;
            }
            set
            {
                _errorHeader = value;
                OnPropertyChanged("ErrorHeader");
            }
        }

        public string ErrorText
        {
            get
            {
                return _errorText;
            }
            set
            {
                _errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        public bool IsErrorVisible
        {
            get
            {
                return _isErrorVisible;
            }
            set
            {
                _isErrorVisible = value;
                OnPropertyChanged("IsErrorVisible");
            }
        }



        /// <summary>
        /// Switches to metric by taking the first preference row whose UnitType is Imperial and
        /// saving it as Metric. If no row is Imperial, FirstOrDefault yields null and the next
        /// assignment throws, which the catch block logs.
        /// </summary>
        public void GetMetricValues()
        {
            try
            {

                UserPreferenceDataBase userpreferences = new UserPreferenceDataBase();
                var temp = (from x in App.UserPreferencesDatabase.Get()
                            where x.UnitType == UnitType.Imperial
                            select x).FirstOrDefault();
                temp.UnitType = UnitType.Metric;
                App.UserPreferencesDatabase.Update(temp);

            }
            catch (Exception ex)
            {
                ExceptionModel exception = new ExceptionModel()
                {
                    ExceptionOrigin = "UnitsOfMeasureViewModel:GetMetricValues",
                    ExceptionMessage = "Exception occured while getting preference from database",
                    TimeStamp = DateTime.Now
                };
                // The saved record holds only a fixed origin, a message and a time, while the
                // exception itself goes to analytics.
                App.ExceptionHandlerDatabase.Save(exception);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }
        }

        /// <summary>
        /// The `new` modifier hides the base Get(int). It returns the matching row, or null when no
        /// row has that Id.
        /// </summary>
        public new UnitSetModel Get(int id)
        {
            return database.Table<UnitSetModel>().Where(x => x.Id == id).FirstOrDefault();
        }

        public override IEnumerable<UnitSetModel> Get()
        {
            // ToList runs the query while the lock is held. Returning the lazy table query would
            // run it after the lock is released.
            lock (locker)
            {
                return database.Table<UnitSetModel>().ToList();
            }

        }

        /// <summary>
        /// Mirrors GetMetricValues in the other direction: the first Metric row becomes Imperial,
        /// and a missing row ends in the logged catch path.
        /// </summary>
        public void GetImperialValues()
        {
            try
            {

                UserPreferenceDataBase userpreferences = new UserPreferenceDataBase();
                var temp = (from x in App.UserPreferencesDatabase.Get()
                            where x.UnitType == UnitType.Metric
                            select x).FirstOrDefault();
                temp.UnitType = UnitType.Imperial;
                App.UserPreferencesDatabase.Update(temp);

            }
            catch (Exception ex)
            {
                ExceptionModel exception = new ExceptionModel()
                {
                    ExceptionOrigin = "UnitsOfMeasureViewModel:GetImperialValues",
                    ExceptionMessage = "Exception occured while getting preference from database",
                    TimeStamp = DateTime.Now
                };
                App.ExceptionHandlerDatabase.Save(exception);
                App.DataAnalyticsServiceHandle.SendErrors(ex, DateTime.Now);
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps a subscriber that leaves between the null
            // check and the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
