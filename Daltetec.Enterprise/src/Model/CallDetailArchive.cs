/*
 * Stores, as a Castle ActiveRecord entity, which file name belongs to which billing header
 * identifier, with persistence inherited from ActiveRecordBase.
 */
using System;
using Castle.ActiveRecord;

namespace Daltetec.Enterprise.Model
{
    [ActiveRecord]
    public class CallDetailArchive : ActiveRecordBase<CallDetailArchive>
    {
        [PrimaryKey]
        public int Id { get; set; }
        [Property]
        public Guid BillingHeaderId { get; set; }
        [Property]
        public string FileName { get; set; }
    }
}
