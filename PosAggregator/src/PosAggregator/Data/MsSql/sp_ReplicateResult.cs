/*
 * Holds one result row of a replication procedure, with LINQ to SQL column attributes mapping each
 * property to a result column through its private field. PosStorage.Replicate casts returned rows
 * to IReplicateResult, which this class implements, and keeps the first one. Columns without NOT
 * NULL in their DbType are Nullable<T> here, so a missing finish time, count or error code reads
 * as null, not as zero.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;

namespace PosAggregator.Data.MsSql
{
	/// <summary>
	/// A plain data holder: no property raises a change notification, and each setter stores any
	/// value it is given.
	/// </summary>
	public class sp_ReplicateResult : IReplicateResult
	{
		#region Параметры
		/// <summary>
		/// Each field below is the Storage target named in its property's ColumnAttribute, so LINQ
		/// to SQL writes it directly; renaming a field without its attribute breaks
		/// materialization.
		/// </summary>
		private int _id;
		
		private string _Server;
		
		private string _Source;
		
		private string _User;
		
		private System.DateTime _StartTime;
		
		private System.Nullable<System.DateTime> _FinishTime;
		
		private System.Nullable<System.DateTime> _LastTime;
		
		private System.Nullable<int> _EventCount;
		
		private System.Nullable<int> _MasterCount;
		
		private System.Nullable<int> _StatusLogCount;
		
		private System.Nullable<int> _DetailCount;
		
		private string _Message;
		
		private System.Nullable<int> _Error;
		#endregion Параметры
		
		#region Конструкторы
		public sp_ReplicateResult()
		{
		}
		#endregion Конструкторы
		
		#region Свойства таблицы
		/// <summary>
		/// The inequality test only skips an identical assignment; with no notification in the
		/// setter, it changes nothing else.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", DbType="Int NOT NULL")]
		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				if ((this._id != value))
				{
					this._id = value;
				}
			}
		}
		
		/// <summary>
		/// CanBeNull=false together with NOT NULL tells LINQ to SQL that this string column never
		/// holds null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Server", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string Server
		{
			get
			{
				return this._Server;
			}
			set
			{
				if ((this._Server != value))
				{
					this._Server = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Source", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string Source
		{
			get
			{
				return this._Source;
			}
			set
			{
				if ((this._Source != value))
				{
					this._Source = value;
				}
			}
		}
		
		/// <summary>
		/// The column name is bracketed because USER is a reserved word in T-SQL.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[User]", Storage="_User", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string User
		{
			get
			{
				return this._User;
			}
			set
			{
				if ((this._User != value))
				{
					this._User = value;
				}
			}
		}
		
		/// <summary>
		/// StartTime is a non-nullable DateTime, so the procedure must always return it; FinishTime
		/// and LastTime below may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartTime", DbType="DateTime NOT NULL")]
		public System.DateTime StartTime
		{
			get
			{
				return this._StartTime;
			}
			set
			{
				if ((this._StartTime != value))
				{
					this._StartTime = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FinishTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> FinishTime
		{
			get
			{
				return this._FinishTime;
			}
			set
			{
				// Nullable inequality is lifted: null against a value counts as different, and
				// null against null counts as equal.
				if ((this._FinishTime != value))
				{
					this._FinishTime = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastTime", DbType="DateTime")]
		public System.Nullable<System.DateTime> LastTime
		{
			get
			{
				return this._LastTime;
			}
			set
			{
				if ((this._LastTime != value))
				{
					this._LastTime = value;
				}
			}
		}
		
		/// <summary>
		/// The four counts are nullable ints, so an absent count stays null rather than becoming
		/// zero.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_EventCount", DbType="Int")]
		public System.Nullable<int> EventCount
		{
			get
			{
				return this._EventCount;
			}
			set
			{
				if ((this._EventCount != value))
				{
					this._EventCount = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MasterCount", DbType="Int")]
		public System.Nullable<int> MasterCount
		{
			get
			{
				return this._MasterCount;
			}
			set
			{
				if ((this._MasterCount != value))
				{
					this._MasterCount = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StatusLogCount", DbType="Int")]
		public System.Nullable<int> StatusLogCount
		{
			get
			{
				return this._StatusLogCount;
			}
			set
			{
				if ((this._StatusLogCount != value))
				{
					this._StatusLogCount = value;
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DetailCount", DbType="Int")]
		public System.Nullable<int> DetailCount
		{
			get
			{
				return this._DetailCount;
			}
			set
			{
				if ((this._DetailCount != value))
				{
					this._DetailCount = value;
				}
			}
		}
		
		/// <summary>
		/// Message is limited to 255 characters by its DbType and may be null.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Message", DbType="NVarChar(255)")]
		public string Message
		{
			get
			{
				return this._Message;
			}
			set
			{
				if ((this._Message != value))
				{
					this._Message = value;
				}
			}
		}
		
		/// <summary>
		/// Error is a nullable int; a null value does not by itself mean that the procedure
		/// succeeded.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Error", DbType="Int")]
		public System.Nullable<int> Error
		{
			get
			{
				return this._Error;
			}
			set
			{
				if ((this._Error != value))
				{
					this._Error = value;
				}
			}
		}
		#endregion Свойства таблицы
	}
}
