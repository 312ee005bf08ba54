/* Stand-in for the product's native project-manager module (AcePmClientApp.arx) that the
 * electromechanical link calls. The module keeps the project database in step with the drawings:
 * it flushes the active project's pending drawing data, freshens a project's database and counts
 * the from/to (wire list) updates that edits of drawings have requested. The stand-in's drawings
 * are never edited, so nothing is pending: there is nothing to flush or freshen and no from/to
 * update is requested. */

void PmFlushActive(int bForceFlush)
{
    (void)bForceFlush;
}

void PmFreshenProjectDb(const unsigned short *project, int bHideUI)
{
    (void)project;
    (void)bHideUI;
}

int PmGetFromToReqCount(const unsigned short *project)
{
    (void)project;
    return 0;
}
