using LormeBex.ViewModel;
using LormeBex.ViewModels;
using Microsoft.Practices.ServiceLocation;
using GalaSoft.MvvmLight.Ioc;

namespace LormeBex
{
    /// <summary>
    /// Exposes the registered view models as properties so pages can bind to them.
    /// </summary>
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            // The provider must be set before any GetInstance call, so the static constructor does
            // it first, ahead of the registrations.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // SimpleIoc registrations made without a factory hand back the same instance on every
            // GetInstance call.
            SimpleIoc.Default.Register<LoginPageViewModel>();
            SimpleIoc.Default.Register<UnitConverterViewModel>();
            SimpleIoc.Default.Register<UnitsOfMeasureViewModel>();
        }

        public LoginPageViewModel LoginViewModel
        {
            get
            {
                // Each getter resolves through ServiceLocator.Current, which the static
                // constructor points at SimpleIoc.Default.
                return ServiceLocator.Current.GetInstance<LoginPageViewModel>();
            }
        }

        public UnitConverterViewModel UnitConvereterVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UnitConverterViewModel>();
            }
        }

        public UnitsOfMeasureViewModel UnitOfMeasureVM
        {
            get
            {
                return ServiceLocator.Current.GetInstance<UnitsOfMeasureViewModel>();
            }
        }

        internal static void Cleanup()
        {
            
        }
    }
}
