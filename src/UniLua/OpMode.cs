namespace UniLua
{
}
