/*
 * Pairs a page number with the raw bytes of that page in a small value type.
 */
namespace WelreDor.GuiElements
{
    struct Page
    {
        public int PageNumber;
        public byte[] Bytes;
        public Page(int pageNumber, byte[] bytes)
        {
            PageNumber = pageNumber;
            Bytes = bytes;
        }
    }
}
