/*
 * ApiType is nullable, so null means no API type, distinct from OTP and Alert.
 */
namespace Business.Entities
{
    public enum ApiTypes : byte
    {
        OTP = 1,
        Alert = 2
    }

    public class TransType
    {
        public int ID { get; set; }
        public string TransCode { get; set; }
        public string Name { get; set; }
        public ApiTypes? ApiType { get; set; }
    }
}
