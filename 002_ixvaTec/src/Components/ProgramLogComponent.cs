/*
 * Builds a new, active, uncompleted ProgramLog from a Program, copying its id, key, level, total
 * weeks and trimmed name. Any exception is reported at error severity and null is returned
 * instead.
 */
using Fitness.Shared.Components;
using Fitness.Shared.Database.Model;
using System;

namespace ixvaTec.Components
{
    public static class ProgramLogComponent
    {
        public static ProgramLog GetProgramLog(Program program)
        {
            try
            {
                int remainingDays = 0;
                // A null program or null name throws here, which the catch below turns into a
                // reported error and a null result.
                string programName = program.name.Trim();
                // The timestamp uses the current culture's default DateTime format.
                string logKey = programName + "_" + DateTime.Now.ToString();
                if (logKey == null)
                {
                    throw new ArgumentNullException("key");
                }
                remainingDays = program.totalWeeks;
                var programLog = new ProgramLog()
                {
                    Key = logKey,

                    IsActive = true,
                    ProgramId = program.id,
                    ProgramKey = program.Key,

                    totalWeeks = remainingDays,

                    DateCreated = DateTime.Now,
                    DateModified = DateTime.Now,

                    IsCompleted = false,
                    level = program.level,
                    name = programName,
                };
                return programLog;
            }
            catch (Exception e)
            {
                e.Report<object>(null, null, Severity.error);
                return null;
            }
        }
    }
}
