/*
 * Writes log entries through log4net into a size-rolled file, switching the layout pattern to the
 * entry's level before every write. Each instance gets or creates a log4net repository named after
 * the logger and builds a RollingFileAppender for "<name>.LOG". On the first write it attaches
 * that appender unless the repository is already configured, for example by an XML file passed to
 * Configure. ConversionLogPattern holds the per-level patterns, and every level method runs its
 * pattern switch and its write under one lock.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;

using log4net;

namespace DRAREREX.Framework.Utility.Logging
{
	/// <summary>
	/// Maps log4net level names to layout patterns; a level with no stored pattern reads back as
	/// Default.
	/// </summary>
	internal class ConversionLogPattern
	{
		Dictionary<string, string> ConversionPattern = new Dictionary<string, string>();
		public string Default;

		public ConversionLogPattern(string DefaultConversion)
        {
			this.Default = DefaultConversion; 
        }

		public string Debug
		{
			get
			{
				return this.GetConversionPattern("DEBUG");
			}
			set
			{
				this.SetConversionPattern("DEBUG", value);
			}
		}
		public string Info
		{
			get
			{
				return this.GetConversionPattern("INFO");
			}
			set
			{
				this.SetConversionPattern("INFO", value);
			}
		}
		public string Warning
		{
			get
			{
				return this.GetConversionPattern("WARN");
			}
			set
			{
				this.SetConversionPattern("WARN", value);
			}
		}
		public string Error
		{
			get
			{
				return this.GetConversionPattern("ERROR");
			}
			set
			{
				this.SetConversionPattern("ERROR", value);
			}
		}
		public string Fatal
		{
			get
			{
				return this.GetConversionPattern("FATAL");
			}
			set
			{
				this.SetConversionPattern("FATAL", value);
			}
		}

		string GetConversionPattern(string pattern)
        {
			if (this.ConversionPattern.ContainsKey(pattern) && !string.IsNullOrEmpty(this.ConversionPattern[pattern]))
			{
				return this.ConversionPattern[pattern];
			}

			return this.Default;
        }

		void SetConversionPattern(string pattern, string value)
        {
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentException();
			}

			this.ConversionPattern[pattern] = value;
        }
	}

    // Define the Log for the class.
    internal class Log4NetRollingFile : ILogger
    {
		/// <summary>
		/// Guards the whole switch-pattern-then-write sequence: the appender layout is shared, so
		/// without the lock one thread's pattern could be applied to another thread's entry.
		/// </summary>
		private object lockLogging = new object();
		private string m_NameLogger;

        private log4net.ILog _logger;

		private log4net.Appender.RollingFileAppender m_appender = new log4net.Appender.RollingFileAppender();

		private string m_ConfigFile = @"itvlog.xml";

		/// <summary>
		/// Info keeps this default of thread, date and message, while CreateLogging gives the other
		/// four levels the same pattern with %p, the level name, before the message.
		/// </summary>
		public ConversionLogPattern conversion = new ConversionLogPattern("[%t %d] %m");


		public string ConfigureFile { get { return this.m_ConfigFile; } }
		public string NameLogger { get { return this.m_NameLogger; } }

		/// <summary>
		/// Setting "pos" makes the appender write to "pos.LOG"; the getter returns the name with
		/// that suffix, so assigning it back gives "pos.LOG.LOG".
		/// </summary>
		public string LogFileName 
		{
			get { return this.m_appender.File; }
			set 
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException();
				}

                this.m_appender.File = value + @".LOG";
                this.m_appender.ActivateOptions();
            }
		}

		/// <summary>
		/// Byte limit that replaces the "5MB" set in CreateLogging; zero is accepted, negative
		/// values throw, and the appender is reactivated so the limit applies at once.
		/// </summary>
		public long MaxFileSize
		{
			get { return this.m_appender.MaxFileSize; }
			set 
			{
				if (value < 0)
				{
					throw new ArgumentException();
				}

				this.m_appender.MaxFileSize = value;
                this.m_appender.ActivateOptions();
			}
		}

		public string ConversionPattern
		{
			// Because of the exact-type check, a layout derived from PatternLayout reads as empty
			// and makes the setter throw; CreateLogging installs a plain PatternLayout.
			get
            {
                if (this.m_appender.Layout.GetType() == typeof(log4net.Layout.PatternLayout))
                {
                    return (this.m_appender.Layout as log4net.Layout.PatternLayout).ConversionPattern;
                }
                return string.Empty;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException();
				}

                if (this.m_appender.Layout.GetType() == typeof(log4net.Layout.PatternLayout))
                {
                    (this.m_appender.Layout as log4net.Layout.PatternLayout).ConversionPattern = value;
                    (this.m_appender.Layout as log4net.Layout.PatternLayout).ActivateOptions();
                }
                else
                {
                    throw new ArgumentException();
                }
			}
		}

        /// <summary>
        /// Logs one Info block describing the OS, processor count, working set, machine, user and
        /// this assembly, framed above and below by a bar of '=' characters.
        /// </summary>
        public void WriteInfo()
        { 
            Assembly assembly = Assembly.GetExecutingAssembly();
            Module module = assembly.GetModules()[0];

            object[] param = { Environment.NewLine, Environment.OSVersion.VersionString,  Environment.OSVersion.Version, Environment.ProcessorCount, Environment.WorkingSet
                               , Environment.MachineName, Environment.UserName
                               , module.FullyQualifiedName
                               , assembly.FullName };

            string info = string.Format("Platform: [ {1} ({2}) ] Process Count: {3} WorkingSet: {4}{0}Computer: {5} User: {6}{0}Module: {7}{0}Info: {8}", param);

            string delimiterString = "";

            int maxLength = 0;
            int currentLength = 0;

            // Sizes the bar to the widest line: the counter grows per character, resets where each
            // newline starts, and lengthens the bar only on a new maximum. For "ab", NewLine, "cd"
            // the first newline character is counted before the reset, giving "===".
            for (int index = 0; index < info.Length; index += 1)
            {
                currentLength += 1;
                if (maxLength < currentLength)
                {
                    delimiterString += "=";
                    maxLength = currentLength;
                }

                if (info.Length > (index + Environment.NewLine.Length)
                    && info.IndexOf(Environment.NewLine, index, Environment.NewLine.Length) == index)
                {
                    currentLength = 0;
                }
            }

            // Info temporarily uses the bare message pattern so the banner has no thread or date
            // prefix; the previous pattern is restored afterwards.
            string conversionInfo = this.conversion.Info;
            this.conversion.Info = @"%m";
            this.Info(string.Format("{0}{1}{2}{1}{0}", delimiterString, Environment.NewLine, info));
            this.conversion.Info = conversionInfo;
        }

		/// <summary>
		/// GetRepository throws LogException for a name log4net doesn't know yet, so the first
		/// instance for a name creates the repository and later ones share it. The appender is only
		/// set up here; ReConfigure activates and attaches it on the first write.
		/// </summary>
		private void CreateLogging()
		{

			var repository = default(log4net.Repository.ILoggerRepository);

			try
			{
				repository = log4net.LogManager.GetRepository(this.NameLogger);
			}
			catch (log4net.Core.LogException)
			{
				repository = log4net.LogManager.CreateRepository(this.NameLogger);
			}

			this._logger = log4net.LogManager.GetLogger(repository.Name, this.NameLogger);

            this.m_appender.AppendToFile = true;
            this.m_appender.File = string.Format("{0}.LOG", this.NameLogger);
			this.m_appender.StaticLogFileName = true;
			this.m_appender.MaximumFileSize = "5MB";
			this.m_appender.MaxSizeRollBackups = 1;
			this.m_appender.CountDirection = -1;
			this.m_appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
            this.m_appender.Name = "RollingAppender";
            this.m_appender.Layout = new log4net.Layout.PatternLayout(this.conversion.Default);

			conversion.Debug = conversion.Warning = conversion.Error = conversion.Fatal = @"[%t %d] %p %m";
        }

		public Log4NetRollingFile(string nameLogger)
        {
            m_NameLogger = nameLogger;
			CreateLogging();
        }

        /// <summary>
        /// The first call activates the appender and attaches it with BasicConfigurator, which
        /// marks the repository configured, so every later call returns at once. If Configure
        /// already loaded an XML file, this appender is never attached. The lock is reentrant, so
        /// callers that already hold it don't block here.
        /// </summary>
        public void ReConfigure()
        {
			lock (this.lockLogging)
			{
				if (this._logger.Logger.Repository.Configured)
				{
					return;
				}


				this.m_appender.ActivateOptions();

				log4net.Config.BasicConfigurator.Configure(this._logger.Logger.Repository, this.m_appender);
			}
        }

		/// <summary>
		/// A null or empty argument keeps the current name, initially "itvlog.xml" relative to the
		/// working directory. A missing file changes nothing; an existing one is loaded and
		/// reloaded whenever it changes.
		/// </summary>
		public void Configure(string configFile)
        {
			if (!string.IsNullOrEmpty(configFile))
			{
				m_ConfigFile = configFile;
			}

            if (!string.IsNullOrEmpty(this.m_ConfigFile) && System.IO.File.Exists(this.m_ConfigFile))
			{
                log4net.Config.XmlConfigurator.ConfigureAndWatch(this._logger.Logger.Repository, new System.IO.FileInfo(this.m_ConfigFile));
			}
        }

		/// <summary>
		/// Each level method follows this order: select the level's pattern, make sure the appender
		/// is attached, then write with a newline appended, since the built-in patterns carry no
		/// %n.
		/// </summary>
		public void Debug(object logEntry)
        {
			lock (this.lockLogging)
			{
				this.ConversionPattern = conversion.Debug;
				this.ReConfigure();
				this._logger.Debug(logEntry + Environment.NewLine);
			}
        } 
		public void Debug(Exception t, object logEntry)
        {
			lock (this.lockLogging)
			{
				this.ConversionPattern = conversion.Debug;
				this.ReConfigure();
				this._logger.Debug(logEntry + Environment.NewLine, t);
			}
        }

		public void Info(object logEntry)
        {
			lock (this.lockLogging)
			{
				this.ConversionPattern = conversion.Info;
				this.ReConfigure();
				this._logger.Info(logEntry + Environment.NewLine);
			}

        } 
		public void Info(Exception t, object logEntry)
        {
			lock (this.lockLogging)
			{
				this.ConversionPattern = conversion.Info;
				this.ReConfigure();
				this._logger.Info(logEntry + Environment.NewLine, t);
			}
        }

		public void Warn(object logEntry)
        {
			lock (this.lockLogging)
			{
				this.ConversionPattern = conversion.Warning;
				this.ReConfigure();
				this._logger.Warn(logEntry + Environment.NewLine);
			}
        }
		public void Warn(Exception t, object logEntry)
        {
			lock (this.lockLogging)
			{
				this.ConversionPattern = conversion.Warning;
				this.ReConfigure();
				this._logger.Warn(logEntry + Environment.NewLine, t);
			}
        }

		public void Error(object logEntry)
        {
			lock (this.lockLogging)
			{
				this.ConversionPattern = conversion.Error;
				this.ReConfigure();
				this._logger.Error(logEntry + Environment.NewLine);
			}
        }
        public void Error(Exception t, object logEntry)
        {
            lock (this.lockLogging)
			{
                this.ConversionPattern = conversion.Error;
				this.ReConfigure();
				this._logger.Error(logEntry + Environment.NewLine, t);
			}
        }

		public void Fatal(object logEntry)
        {
            lock (this.lockLogging)
			{
                this.ConversionPattern = conversion.Fatal;
				this.ReConfigure();
				this._logger.Fatal(logEntry + Environment.NewLine);
			}
        } 
		/// <summary>
		/// The exception overloads hand the exception to log4net alongside the message for it to
		/// render.
		/// </summary>
		public void Fatal(Exception t, object logEntry)
        {
            lock (this.lockLogging)
			{
                this.ConversionPattern = conversion.Fatal;
				this.ReConfigure();
				this._logger.Fatal(logEntry + Environment.NewLine, t);
			}
        }
    }
}
