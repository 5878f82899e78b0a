/*
 * Product input in which the serial number, creation date and model id may all be omitted.
 */
using System;

namespace melneto.Models.Request;

public partial class ProductRequest
{
    public string? PSerialNumber { get; set; }

    public DateTime? PCreationDate { get; set; }

    public long? PMpId { get; set; }
}
