namespace ix_printer_dev.Utils
{
}
