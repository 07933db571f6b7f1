/*
 * Loads the account's transactions for the transaction page, newest first, and reports whether the
 * list is empty. Load runs the optional start callback and reads the stored email and HASH. It
 * then fetches and sorts the list, raises change notifications and runs the end callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrareVia.Models;
using DrareVia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.ViewModels
{
    public class TransactionPageViewModel : MvvmHelpers.BaseViewModel
    {        
        Action _startLoading;
        Action _endLoading;

        List<TransactionModel> _transactions;

        public TransactionPageViewModel()
        {
        }

        public async Task Load()
        {
            if (_startLoading != null) _startLoading();

            var dorrevio = DependencyService.Get<IMDKLDataService>();

            var email = await SecureStorage.GetAsync("Email");
            var hash = await SecureStorage.GetAsync("HASH");

            try
            {
                // If the fetch or the sort throws, the list keeps its previous value, which is
                // null on the first load. The page is still notified and the end callback still
                // runs.
                _transactions = await dorrevio.Transactions(email, hash);


                _transactions = _transactions.OrderByDescending(t => t.TransactionDate).ToList();
            }
            catch (Exception)
            {
            }

            OnPropertyChanged("IsEmpty");
            OnPropertyChanged("IsNotEmpty");
            OnPropertyChanged("Transactions");

            if (_endLoading != null) _endLoading();
        }

        public bool IsEmpty
        {
            get 
            {
                // A null list, such as after a failed first load, counts as empty.
                if (_transactions == null)
                    return true;
                
                return _transactions.Count == 0;
            }
        }

        public bool IsNotEmpty 
        {
            get 
            {
                return !IsEmpty;
            }
        }

        public void RegisterStartLoading(Action load)
        {
            _startLoading = load;
        }

        public void RegisterEndLoading(Action endLoad)
        {
            _endLoading = endLoad;
        }

        public List<TransactionModel> Transactions => _transactions;
    }
}
