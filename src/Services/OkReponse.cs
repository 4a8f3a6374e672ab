namespace LMSBankApi.Services
{
    /// <summary>
    /// Wraps a value handed back with an OK result.
    /// </summary>
    public class OkReponse<T>
    {
        public T data { get; set; }

        public OkReponse(T data)
        {
            this.data = data;
        }
    }
}
