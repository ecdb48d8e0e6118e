namespace ZalviRo.DVWeb.Google.Visualization.DataSource.Query
{
}
