namespace UniLua
{
    /// <summary>
    /// Hook into how to convert a script path onto the real system path
    /// </summary>
    /// <param name="filename">The input, the raw file path and name</param>
    /// <returns>The translated file path and name</returns>
    public delegate string PathHook(string filename);
}
