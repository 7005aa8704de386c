/*
 * Generic holder that keeps one value in a settable data property.
 */
namespace V1toV2ZoneConverter
{
    class SaveFile<T>
    {
        public T data { get; set; }

        public SaveFile(T data)
        {
            this.data = data;
        }
    }
}
