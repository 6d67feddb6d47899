/*
 * Handler signature taking an integer ID and an untyped payload.
 */
namespace InterMsg
{
    public delegate void InterDispatch(int id, object param);
}
