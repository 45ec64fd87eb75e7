/*
 * Holds the result of one payment-service call: the order id, the payment link, a success flag and
 * the error text.
 */
namespace Plugin.App.Models
{
    public class MethodPaymentData
    {
        #region Public properties

        public long Id { get; set; }

        public string PayLink { get; set; }
        
        public bool Success { get; set; }
        
        public string ErrorMessage { get; set; }
        
        #endregion
    }
}
