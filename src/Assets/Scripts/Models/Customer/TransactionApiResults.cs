/*
 * Two plain API result shapes for customer calls: a creation outcome with messages, and a
 * customer's name with a list of favourite ids.
 */
namespace BraviLor.Scripts.Models.Customer
{
    public class CreateCustomerApiResult
    {
        public string ErrorMessage;
        public string Message;
        public bool IsSuccessful;
    }

    public class GetCustomerFavouritesApiResult
    {
        public string Name;
        public string Surname;
        public System.Collections.Generic.List<int> Favourites;
        public string Error;
    }
}
