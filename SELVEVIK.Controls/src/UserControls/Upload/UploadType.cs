/*
 * Lists upload kinds, with None at zero as the default value.
 */
namespace SELVEVIK.Controls.UserControls.Upload
{
    public enum UploadType
    {
        None = 0,
        Surface = 1,
        Content = 2,
        Schedule = 3,
        Project = 4
    }
}
