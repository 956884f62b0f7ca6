namespace PayloadUpload
{
    /// <summary>
    /// Compared as ints with UploadResult codes: success 0, failed 1, error 2.
    /// </summary>
    enum Code
    {
        RESULT_SUCCESS,
        RESULT_FAILED,
        RESULT_ERROR
    }
}
