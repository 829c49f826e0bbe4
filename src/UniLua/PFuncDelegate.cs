/*
 * The argument is passed by ref, so the called function can change the caller's value in place,
 * even a struct.
 */
namespace UniLua
{
	internal delegate void PFuncDelegate<T> ( ref T ud );
}
