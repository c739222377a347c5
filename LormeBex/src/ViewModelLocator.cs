/*
 * Makes the view models available to binding through properties backed by the MvvmLight SimpleIoc
 * default container. The static constructor registers the three view model types once, and each
 * property getter then resolves its type from that container.
 */
using LormeBex.ViewModel;
using LormeBex.ViewModels;
using GalaSoft.MvvmLight.Ioc;

namespace LormeBex
{
    public class ViewModelLocator
    {
        /// <summary>
        /// A static constructor runs once, before the first instance or static member is used, so
        /// the registrations exist before any getter resolves a type.
        /// </summary>
        static ViewModelLocator()
        {
            SimpleIoc.Default.Register<LoginPageViewModel>();
            SimpleIoc.Default.Register<UnitConverterViewModel>();
            SimpleIoc.Default.Register<UnitsOfMeasureViewModel>();
        }

        public LoginPageViewModel LoginViewModel
        {
            get
            {
                // SimpleIoc returns the same cached instance for a registered type on every call,
                // so all bindings share one view model.
                return SimpleIoc.Default.GetInstance<LoginPageViewModel>();
            }
        }

        public UnitConverterViewModel UnitConvereterVM
        {
            get
            {
                return SimpleIoc.Default.GetInstance<UnitConverterViewModel>();
            }
        }

        public UnitsOfMeasureViewModel UnitOfMeasureVM
        {
            get
            {
                return SimpleIoc.Default.GetInstance<UnitsOfMeasureViewModel>();
            }
        }

        internal static void Cleanup()
        {
            
        }
    }
}
